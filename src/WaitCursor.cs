using System;
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Swaps in the wait cursor for the lifetime of a using block and puts the previous cursor back
    /// on Dispose. With no control, it changes the global Cursor.Current.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        private Cursor _tempCursor;
        private Control _parentControl;

        public WaitCursor()
        {
            _tempCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// constructor that changes the cursor of a control
        /// </summary>
        /// <param name="control">control</param>
        public WaitCursor(Control control)
        {
            if (control != null)
            {
                _parentControl = control;
                _tempCursor = _parentControl.Cursor;
                _parentControl.Cursor = Cursors.WaitCursor;
            }
            else
            {
                _tempCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }
        }

        /// <summary>
        /// diposing, so restore the cursor
        /// </summary>
        public void Dispose()
        {
            // Restores whichever target the constructor changed. A null control fell back to
            // Cursor.Current, so that is what gets restored here.
            if (_parentControl != null)
                _parentControl.Cursor = _tempCursor;
            else
                Cursor.Current = _tempCursor;
        }
    }
}
