/*
 * Serves as a base user control for plug-in views: it forwards progress calls to an optional outer
 * indicator and offers virtual hooks for toolbar items, menu items and view appearance.
 * ViewDidAppear calls SetTexts, so an override can refresh its texts each time the view is shown.
 * The class also provides a thread-aware message box and loads import files as XML. Its Trace
 * property is created lazily and enabled, with category "DALI" and the runtime type's name as
 * module.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Resources;
using System.Xml;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    public partial class ContentView : UserControl, IProgressIndicator
    {

        public static string MENUKEY_FILE   = "FILE";
        public static string MENUKEY_TOOLS  = "TOOLS";


        private IDevice _device;
        private IProgressIndicator _progressIndicator;
		private Bratazo.Diagnostics.Trace _trace;
		private ControllerItem _selectedItem;

		public ContentView()
        {
            InitializeComponent();
        }

		/// <summary>
		/// The base view contributes no items and returns null rather than an empty list;
		/// subclasses override to supply their own.
		/// </summary>
		public virtual List<ToolStripItem> ToolstripItems
		{
			get
			{
				return null;
			}
		}

		public virtual Dictionary<String, ToolStripItem[]> ToolStripMenuItems
		{
			get
			{
				return null;
			}
		}

		protected virtual void SetTexts( ) 
		{ 
		}

		public virtual void ViewDidAppear() 
		{
			SetTexts( );
		}

		public virtual void ViewDidDisappear() { }

        public IDevice Device
        {
            get { return _device; }
            set { _device = value; }
        }

        public IProgressIndicator ProgressIndicator
        {
            get { return _progressIndicator; }
            set { _progressIndicator = value; }
        }

		public ControllerItem SelectedItem
		{
			get { return _selectedItem; }
			set {_selectedItem = value; }
		}

		
        #region IProgressIndicator Members

        /// <summary>
        /// With no indicator assigned, progress updates are dropped, so a view works on its own
        /// without a host indicator.
        /// </summary>
        public void SetProgressValue(int value)
        {
            if (_progressIndicator != null)
            {
                _progressIndicator.SetProgressValue(value);
            }
        }

        public void SetProgressText(string value)
        {
            if (_progressIndicator != null)
            {
                _progressIndicator.SetProgressText(value);
            }
        }

        /// <summary>
        /// Goes through the two forwarding methods, so it too does nothing when no indicator is
        /// set.
        /// </summary>
        public void ResetProgressIndicator()
        {
            SetProgressValue(0);
            SetProgressText("");
        }

        #endregion

        protected delegate void ShowMessageBoxDelegate(String caption, String text);

        protected void ShowMessageBox(String caption, String text )
        {
            // When called off the UI thread, the method re-posts itself to the UI thread with
            // BeginInvoke and returns at once, without waiting for the box to close.
            if (InvokeRequired)
            {
                this.BeginInvoke(new ShowMessageBoxDelegate(ShowMessageBox), caption, text);
                return;
            }

            MessageBox.Show(this, text, caption);
        }

        /// <summary>
        /// Loads a file to import. With no resolver, the file cannot pull in external DTDs or
        /// entities while it loads. A damaged or non-XML file is reported under the Import title
        /// and gives null, so the caller imports nothing.
        /// </summary>
        protected XmlDocument LoadImportFile(string fileName, string traceName)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            try
            {
                xmlDocument.Load(fileName);
            }
            catch (XmlException exc)
            {
                // Trace resolves to the property below, not System.Diagnostics.Trace, so the
                // exception is written under the "DALI" category; only XmlException is caught, and
                // other failures such as a missing file reach the caller.
                Trace.WriteLine(traceName, exc);
                ShowMessageBox(Bratazo.LocalizedText.Get("DIALOG_IMPORT_TITLE", "Import"), exc.Message);
                return null;
            }
            return xmlDocument;
        }

		protected Bratazo.Diagnostics.Trace Trace
		{
			get
			{
				if (null == _trace)
				{
					// GetType gives the most derived type, so a subclass named ImportView writes
					// prefixes like "[ImportView.Load]"; tracing is on from creation.
					_trace = new Bratazo.Diagnostics.Trace("DALI", GetType().Name, true);
				}
				return _trace;
			}
		}
    }
}
