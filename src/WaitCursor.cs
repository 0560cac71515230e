/*
 * Shows a wait cursor for the life of a using block and restores the earlier cursor on Dispose.
 */
using System;
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn
{
    public class WaitCursor : IDisposable
    {
        private Cursor _previousCursor;
        private Control _control;

        public WaitCursor()
        {
            _previousCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        /// <summary>
        /// constructor that changes the cursor of a control
        /// </summary>
        /// <param name="control">control</param>
        public WaitCursor(Control control)
        {
            // With a control, only that control's Cursor changes. A null control falls back to the
            // application-wide Cursor.Current, like the parameterless constructor.
            if (control != null)
            {
                _control = control;
                _previousCursor = _control.Cursor;
                _control.Cursor = Cursors.WaitCursor;
            }
            else
            {
                _previousCursor = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }
        }

        /// <summary>
        /// diposing, so restore the cursor
        /// </summary>
        public void Dispose()
        {
            // Restores whichever cursor the constructor changed, to the value captured then,
            // overwriting any change made in between.
            if (_control != null)
                _control.Cursor = _previousCursor;
            else
                Cursor.Current = _previousCursor;
        }
    }
}
