/*
 * Hosts the parameter, commissioning, scenes and effects views in one panel and shows one at a
 * time. ShowView hides the old view, fills the File and Tools menus and the tool strip with the
 * new view's items, and calls the views' appear and disappear hooks. The device address tool-strip
 * item and the controller's IP, Port and IPEnabled properties are kept in step both ways, with
 * _updatingAddress stopping each side from echoing the other. The dialog also acts as the views'
 * progress indicator, marshalling calls from other threads onto the UI thread, and it loads and
 * saves its window size through Configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using EIBA.Interop.EtecDOM;

namespace BRATAZO.Dalie64PlugIn
{
    /// <summary>
    /// Main window of the plug-in: shows one of the four views at a time, merges the shown view's
    /// menu and tool-strip items with its own, and reports progress in the status strip.
    /// </summary>
    public partial class MainDialog : Form, IContent, IProgressIndicator
    {
        public delegate void InvokeDelegate();

        /// <summary>
        /// The view now shown; null until the first ShowView call from MainDialog_Load.
        /// </summary>
        private ContentView _contentView;
        /// <summary>
        /// Tool-strip items the shown view added, kept so that the next ShowView removes exactly
        /// these and leaves the address item in place.
        /// </summary>
        private List<ToolStripItem> _viewToolstripItems = new List<ToolStripItem>();

        /// <summary>
        /// Set while the address item is filled from the controller or a change typed into it is
        /// passed to the controller, so neither is written back into the other.
        /// </summary>
        private bool _updatingAddress;

        public MainDialog(IDevice device)
        {
            InitializeComponent();
            // Mono sizes a hosted control by its own size, not the item's; without this the
            // address box wraps below the check box and is cut off.
            toolStripDeviceAddress.Control.MinimumSize = new System.Drawing.Size(260, 30);

            foreach (ContentView view in new ContentView[] { parameterView, commisioningView, scenesView, effectsView })
            {
                view.Device = device;
                view.ProgressIndicator = this;
            }

            // LocalizedText.LanguageId is set by DeviceParameterDialog.ShowModal before this
            // dialog is built, so these lookups use the host's language.
            this.Text = Bratazo.LocalizedText.Get("MAINDIALOG_TITLE", "DALI Control e64");
            fileToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE", "&File");
            exitToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_CLOSE", "&Close");
            viewToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_VIEW", "&View");
            parameterViewToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_VIEW_PARAMETER", "&Parameter");
            commisioningViewToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_VIEW_COMMISSIONING", "&Commissioning");
            scenesViewToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_VIEW_SCENES", "&Scenes");
            effectsViewToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_VIEW_EFFECTS", "&Effects");
            toolsToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS", "&Tools");
            optionsToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_OPTIONS", "&Options...");
            helpToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_HELP", "&?");
            aboutToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_HELP_ABOUT", "&About...");
        }

        public ContentView ContentView
        {
            get { return _contentView; }
        }

        private void MainDialog_Load(object sender, EventArgs e)
        {
            this.Size = Configuration.Instance.WindowSize;
            UpdateDeviceAddress();
            // Subscribed on load and removed on close, so the singleton controller does not keep
            // calling into a closed dialog.
            Dalie64Controller.Instance.PropertyChanged += new PropertyChangedEventHandler(this.Dalie64Controller_PropertyChanged);
            ShowView(parameterView);
        }

        private void MainDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A new delegate for the same instance and method compares equal, so this removes the
            // handler added in MainDialog_Load.
            Dalie64Controller.Instance.PropertyChanged -= new PropertyChangedEventHandler(this.Dalie64Controller_PropertyChanged);
            if (_contentView != null)
            {
                _contentView.ViewDidDisappear();
            }
            // When the window is maximized or minimized, RestoreBounds gives its normal size, so
            // that size is saved rather than the maximized or minimized one.
            Configuration.Instance.WindowSize = (WindowState == FormWindowState.Normal) ? this.Size : this.RestoreBounds.Size;
            Configuration.Instance.Serialize();
        }

        /// <summary>
        /// Hides the shown view, shows the new one and refills the menus and the tool strip with
        /// its items.
        /// </summary>
        private void ShowView(ContentView view)
        {
            // Selecting the shown view again does nothing, so its disappear and appear hooks do
            // not run twice.
            if (view == _contentView) return;
            if (_contentView != null)
            {
                _contentView.ViewDidDisappear();
                _contentView.Visible = false;
            }
            _contentView = view;
            _contentView.Visible = true;

            Dictionary<string, ToolStripItem[]> menuItems = view.ToolStripMenuItems;
            // Both calls run for every view, so a view without File or Tools items leaves just the
            // dialog's own item in that menu.
            FillMenu(fileToolStripMenuItem, menuItems, ContentView.MENUKEY_FILE, toolStripSeparatorFile, exitToolStripMenuItem);
            FillMenu(toolsToolStripMenuItem, menuItems, ContentView.MENUKEY_TOOLS, toolStripSeparatorTools, optionsToolStripMenuItem);

            // Only the view's own items are swapped: removing the address item would, under Mono,
            // lose its hosted control.
            foreach (ToolStripItem item in _viewToolstripItems)
            {
                toolStrip.Items.Remove(item);
            }
            // A view that returns null gets an empty list, so the remove loop in the next ShowView
            // still works.
            _viewToolstripItems = view.ToolstripItems ?? new List<ToolStripItem>();
            for (int i = 0; i < _viewToolstripItems.Count; i++)
            {
                // Inserting at 0 to n-1 keeps the view's order and places its items before the
                // address item; three items land at positions 0, 1 and 2.
                toolStrip.Items.Insert(i, _viewToolstripItems[i]);
            }

            parameterViewToolStripMenuItem.Checked = (view == parameterView);
            commisioningViewToolStripMenuItem.Checked = (view == commisioningView);
            scenesViewToolStripMenuItem.Checked = (view == scenesView);
            effectsViewToolStripMenuItem.Checked = (view == effectsView);

            _contentView.ViewDidAppear();
        }

        /// <summary>
        /// Rebuilds the drop-down from scratch: the view's items under the key, then the separator,
        /// then the dialog's own item. Two File items give item 1, item 2, separator, Close. A
        /// missing, null or empty entry gives only Close, with no separator.
        /// </summary>
        private static void FillMenu(ToolStripMenuItem menu, Dictionary<string, ToolStripItem[]> menuItems, string key,
                                     ToolStripSeparator separator, ToolStripMenuItem ownItem)
        {
            menu.DropDownItems.Clear();
            if (menuItems != null && menuItems.ContainsKey(key) && menuItems[key] != null && menuItems[key].Length > 0)
            {
                menu.DropDownItems.AddRange(menuItems[key]);
                menu.DropDownItems.Add(separator);
            }
            menu.DropDownItems.Add(ownItem);
        }

        private void ViewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (sender == parameterViewToolStripMenuItem) ShowView(parameterView);
            else if (sender == commisioningViewToolStripMenuItem) ShowView(commisioningView);
            else if (sender == scenesViewToolStripMenuItem) ShowView(scenesView);
            else if (sender == effectsViewToolStripMenuItem) ShowView(effectsView);
        }

        private void ExitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OptionsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new OptionsDialog().ShowDialog(this);
        }

        private void AboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            new AboutBox().ShowDialog(this);
        }

        #region device address

        private void UpdateDeviceAddress()
        {
            // The flag stays set while the item is filled, so its change events are not passed
            // back to the controller by PassToController.
            _updatingAddress = true;
            toolStripDeviceAddress.IPAddress = Dalie64Controller.Instance.IP;
            toolStripDeviceAddress.Port = Dalie64Controller.Instance.Port;
            toolStripDeviceAddress.IPEnabled = Dalie64Controller.Instance.IPEnabled;
            _updatingAddress = false;
        }

        private void Dalie64Controller_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the address properties are handled, and not while the dialog itself is writing
            // them, so a value the user typed is not written back into the box.
            if (_updatingAddress || (e.PropertyName != "IP" && e.PropertyName != "Port" && e.PropertyName != "IPEnabled")) return;
            if (InvokeRequired)
            {
                // BeginInvoke queues the update on the UI thread without waiting, so a change
                // raised on another thread does not block that thread.
                BeginInvoke(new InvokeDelegate(UpdateDeviceAddress));
                return;
            }
            UpdateDeviceAddress();
        }

        private void ToolStripDeviceAddress_IPAdressChanged(object sender, EventArgs e)
        {
            PassToController(() => Dalie64Controller.Instance.IP = toolStripDeviceAddress.IPAddress);
        }

        private void ToolStripDeviceAddress_PortChanged(object sender, EventArgs e)
        {
            PassToController(() => Dalie64Controller.Instance.Port = toolStripDeviceAddress.Port);
        }

        private void ToolStripDeviceAddress_IPEnabledChanged(object sender, EventArgs e)
        {
            PassToController(() => Dalie64Controller.Instance.IPEnabled = toolStripDeviceAddress.IPEnabled);
        }

        /// <summary>
        /// Writing the address back while the user types would overwrite the octet being typed.
        /// </summary>
        private void PassToController(Action write)
        {
            if (_updatingAddress) return;
            _updatingAddress = true;
            write();
            _updatingAddress = false;
        }

        #endregion

        #region IProgressIndicator Members

        public void SetProgressValue(int value)
        {
            if (InvokeRequired)
            {
                // Invoke waits for the UI thread, so the value is shown before the caller goes on.
                Invoke(new Action<int>(SetProgressValue), value);
                return;
            }
            // Clamped to the bar's 0 to 100 range: 150 shows as 100 and -5 as 0.
            toolStripProgressBar.Value = Math.Max(0, Math.Min(100, value));
        }

        public void SetProgressText(string value)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<string>(SetProgressText), value);
                return;
            }
            toolStripStatusLabel.Text = value;
        }

        public void ResetProgressIndicator()
        {
            SetProgressValue(0);
            SetProgressText("");
        }

        #endregion
    }
}
