/*
 * Shows a device's parameters as a tree on the left, holding settings, ECGs and groups, and shows
 * tab pages for the selected node's page parameters on the right. Each node carries its
 * ETSParameter in Tag, and ECG and group nodes also carry the owning object in their context
 * menu's Tag. Selecting a node rebuilds the tabs. A value change on a tab rebuilds the tabs again
 * and, for some parameter names, the tree as well. Menu, context menu and button actions move data
 * between Dalie64Controller.Instance, XML files and the device over an IPDeviceConnection. Each
 * action then rebuilds the view through CreateTreeNodes and RefreshTabPages, and SelectedItem lets
 * a rebuilt tree return to the same ECG.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

using System.Xml;

using BRATAZO.Dalie64PlugIn.Properties;

namespace BRATAZO.Dalie64PlugIn.Parameter
{
    /// <summary>
    /// A ContentView whose menu items are built in the constructor, whose layout comes from
    /// InitializeComponent, and whose state between events is the tree selection, SelectedItem and
    /// focusedControlTabIndex.
    /// </summary>
    public class ParameterView : ContentView
    {
        /// <summary>
        /// Menu items handed to the host through ToolStripMenuItems; Import and Export are parents,
        /// and the work is done by their All and Selected children.
        /// </summary>
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripMenuItem readDescriptionToolStripMenuItem;
        private ToolStripMenuItem importAllToolStripMenuItem;
        private ToolStripMenuItem importSelectedToolStripMenuItem;
        private ToolStripMenuItem exportAllToolStripMenuItem;
        private ToolStripMenuItem exporSelectedToolStripMenuItem;
        private ToolStripMenuItem backupToolStripMenuItem;
        private ToolStripMenuItem restoreToolStripMenuItem;

        /// <summary>
        /// TabIndex of the control that had focus when a tab value changed, so RefreshTabPages can
        /// move the focus back after it rebuilds the pages; -1 means there is nothing to restore.
        /// </summary>
        private int focusedControlTabIndex = -1;

        public ParameterView()
        {
            // Designer controls are created first; the menu items below are not part of the
            // designer layout and are created afterwards.
            InitializeComponent();

            this.importToolStripMenuItem = new ToolStripMenuItem();
            this.importAllToolStripMenuItem = new ToolStripMenuItem();
            this.importSelectedToolStripMenuItem = new ToolStripMenuItem();

            this.exportToolStripMenuItem = new ToolStripMenuItem();
            this.exportAllToolStripMenuItem = new ToolStripMenuItem();
            this.exporSelectedToolStripMenuItem = new ToolStripMenuItem();

            this.readDescriptionToolStripMenuItem = new ToolStripMenuItem();

            this.backupToolStripMenuItem = new ToolStripMenuItem();

            this.restoreToolStripMenuItem = new ToolStripMenuItem();

            // Import and Export get no Click handler of their own; only their All and Selected
            // children call into the import and export code.
            this.importToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] {
                this.importAllToolStripMenuItem,
                this.importSelectedToolStripMenuItem});
            this.importToolStripMenuItem.Image = Resources.import;
            this.importToolStripMenuItem.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.importToolStripMenuItem.Name = "importToolStripMenuItem";
            this.importToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.I)));
            this.importToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            // When SetTexts runs, it replaces these literal texts with localized ones.
            this.importToolStripMenuItem.Text = "&Import";
            // 
            // importAllToolStripMenuItem
            // 
            this.importAllToolStripMenuItem.Image = Resources.import_all;
            this.importAllToolStripMenuItem.Name = "importAllToolStripMenuItem";
            this.importAllToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.importAllToolStripMenuItem.Text = "All";
            this.importAllToolStripMenuItem.Click += new System.EventHandler(this.ImportAllToolStripMenuItem_Click);
            // 
            // importSelectedToolStripMenuItem
            // 
            this.importSelectedToolStripMenuItem.Image = Resources.import;
            this.importSelectedToolStripMenuItem.Name = "importSelectedToolStripMenuItem";
            this.importSelectedToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.importSelectedToolStripMenuItem.Text = "Selected";
            // The Selected items act on the tree's selected node, passing its Tag to
            // ImportParameter or ExportParameter.
            this.importSelectedToolStripMenuItem.Click += new System.EventHandler(this.ImportSelectedToolStripMenuItem_Click);
            // 
            // exportToolStripMenuItem
            // 
            this.exportToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exportAllToolStripMenuItem,
            this.exporSelectedToolStripMenuItem});
            this.exportToolStripMenuItem.Image = Resources.export;
            this.exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            this.exportToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.E)));
            this.exportToolStripMenuItem.Size = new System.Drawing.Size(155, 22);
            this.exportToolStripMenuItem.Text = "&Export";
            // 
            // exportAllToolStripMenuItem
            // 
            this.exportAllToolStripMenuItem.Image = Resources.export_all;
            this.exportAllToolStripMenuItem.Name = "exportAllToolStripMenuItem";
            this.exportAllToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.exportAllToolStripMenuItem.Text = "All";
            this.exportAllToolStripMenuItem.Click += new System.EventHandler(this.ExportAllToolStripMenuItem_Click);
            // 
            // exporSelectedToolStripMenuItem
            // 
            this.exporSelectedToolStripMenuItem.Image = Resources.export;
            this.exporSelectedToolStripMenuItem.Name = "exporSelectedToolStripMenuItem";
            this.exporSelectedToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            this.exporSelectedToolStripMenuItem.Text = "Selected";
            this.exporSelectedToolStripMenuItem.Click += new System.EventHandler(this.ExporSelectedToolStripMenuItem_Click);
            // 
            // readDescriptionToolStripMenuItem
            // 
            this.readDescriptionToolStripMenuItem.Image = Resources.beschreibung_laden;
            this.readDescriptionToolStripMenuItem.Name = "readDescriptionToolStripMenuItem";
            this.readDescriptionToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.readDescriptionToolStripMenuItem.Text = "Read description";
            this.readDescriptionToolStripMenuItem.Click += new System.EventHandler(this.ReadDescriptionToolStripMenuItem_Click);
            // 
            // backupToolStripMenuItem
            // 
            this.backupToolStripMenuItem.Image = Resources.Backup_01;
            this.backupToolStripMenuItem.Name = "backupToolStripMenuItem";
            this.backupToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.backupToolStripMenuItem.Text = "Backup";
            this.backupToolStripMenuItem.Click += new System.EventHandler(this.BackupToolStripMenuItem_Click);
            // 
            // restoreToolStripMenuItem
            // 
            this.restoreToolStripMenuItem.Image = Resources.Restore_01;
            this.restoreToolStripMenuItem.Name = "restoreToolStripMenuItem";
            this.restoreToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.restoreToolStripMenuItem.Text = "Restore";
            this.restoreToolStripMenuItem.Click += new System.EventHandler(this.RestoreToolStripMenuItem_Click);
        }

        /// <summary>
        /// Localizes the device labels, every menu item and the Sync button through LocalizedText
        /// keys, and sets the button's visibility from ExtendedMode.
        /// </summary>
        protected override void SetTexts()
        {
            base.SetTexts();

            this.labelDeviceIndividualAddressTitle.Text = Bratazo.LocalizedText.Get("LABELDEVICE_ADDRESS", "Address:");
            this.labelDeviceLastDownloadTitle.Text = Bratazo.LocalizedText.Get("LABELDEVICE_LASTDOWNLOAD", "Last download:");
            this.labelDeviceLastModifiedTitle.Text = Bratazo.LocalizedText.Get("LABELDEVICE_LASTMODIFIED", "Last modified:");
            this.labelDeviceProgramNameTitle.Text = Bratazo.LocalizedText.Get("LABELDEVICE_PROGRAMNAME", "Programname:");

            this.importToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_IMPORT", "&Import");
            this.exportToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_EXPORT", "&Export");

            this.readDescriptionToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_READ", "Read description");
            this.importAllToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_IMPORT_ALL", "All");
            this.importSelectedToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_IMPORT_SELECTED", "Selected");
            this.exportAllToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_EXPORT_ALL", "All");
            this.exporSelectedToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_FILE_EXPORT_SELECTED", "Selected");

            this.backupToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_BACKUP", "Backup");
            this.restoreToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_RESTORE", "Restore");
            this.buttonSync.Text = Bratazo.LocalizedText.Get("BUTTON_SYNC", "Sync");
            // Sync is visible only when ExtendedMode is off; Synchronize branches on the same flag
            // to pick its controller call.
            if (Configuration.Instance.ExtendedMode)
            { buttonSync.Visible = false; }
            else
            { buttonSync.Visible = true; }
            
        }

        /// <summary>
        /// Fills the device labels, then builds the tree; the tree build selects a node, and
        /// through TreeViewGroups_AfterSelect that selection builds the tab pages.
        /// </summary>
        public override void ViewDidAppear()
        {
            base.ViewDidAppear();

            this.SetDeviceLabels();

            this.CreateTreeNodes();
        }

        /// <summary>
        /// A new dictionary is built on every read. Import, Export, Backup and Restore go under the
        /// File key, and Read description goes under Tools.
        /// </summary>
        public override Dictionary<string, ToolStripItem[]> ToolStripMenuItems
        {
            get
            {
                Dictionary<string, ToolStripItem[]> menupoints = new Dictionary<string, ToolStripItem[]>();
                menupoints.Add(MENUKEY_FILE, new ToolStripItem[] { this.importToolStripMenuItem, this.exportToolStripMenuItem, this.backupToolStripMenuItem, this.restoreToolStripMenuItem });
                menupoints.Add(MENUKEY_TOOLS, new ToolStripItem[] { this.readDescriptionToolStripMenuItem });
                return menupoints;
            }
        }

        /// <summary>
        /// Reads the device state into the controller over a new connection, then rebuilds the tree
        /// and tabs from it. The connection gets the controller's IP only when IPEnabled is set and
        /// null otherwise, and the using block disposes it on both the success and the error path.
        /// </summary>
        public void Synchronize()
        {
            Trace.Enter("Synchronize");

            using (new WaitCursor())
            {
                try
                {
                    using (IPDeviceConnection connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null,
                                                                                   Dalie64Controller.Instance.Port,
                                                                                   this.Handle,
                                                                                   this.Device))
                    {
                        // The tree and tabs are rebuilt only after the chosen sync returns; an
                        // exception skips both and leaves the previous display in place.
                        if (Configuration.Instance.ExtendedMode)
                        { Dalie64Controller.Instance.Synchronize(connection, this); }
                        else
                        { Dalie64Controller.Instance.SynchronizeETS(connection, this); }
                        
                        
                        this.CreateTreeNodes();
                        this.RefreshTabPages();
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, from opening the connection through the rebuild, is logged and
                    // shown in the same sync error box.
                    Trace.WriteLine("Synchronize", ex);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"),
                                   string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
                }

                // Reached on both the success and the handled error path, so the progress
                // indicator is reset either way.
                this.ResetProgressIndicator();
            }

            Trace.Leave("Synchronize");
        }

        private void ReadDescriptionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ReadDescription();
        }

        private void ImportAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ImportAll();
        }

        /// <summary>
        /// Replaces the whole model from one XML file. The parameter tree is imported inside a
        /// BeginImport/EndImport pair, the controller then reinitializes from the same root
        /// element, and the view is rebuilt. Progress goes 10, 30, 50, 70, 90 and is then reset.
        /// </summary>
        private void ImportAll()
        {
            Trace.Enter("ImportAll");

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Bratazo.LocalizedText.Get("DIALOG_IMPORT_TITLE", "Import");
                dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.InitialDirectory = Configuration.Instance.DataPath;
                dialog.FilterIndex = 1;

                // A cancelled dialog or a missing file name ends the method with nothing loaded.
                if (dialog.ShowDialog() == DialogResult.OK && dialog.FileName != null)
                {
                    using (new WaitCursor())
                    {
                        // A null result ends the import before any model call here, so the
                        // controller and parameter tree are left as they were.
                        XmlDocument xmlDocument = LoadImportFile(dialog.FileName, "ImportAll");
                        if (xmlDocument == null)
                        {
                            Trace.Leave("ImportAll");
                            return;
                        }

                        this.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_IMPORT", "Importing Data..."));

                        this.SetProgressValue(10);
                        // ReadFromXml runs only between BeginImport and EndImport; ImportParameter
                        // keeps the same order around ImportFromXml.
                        Dalie64Controller.Instance.ETSParameter.BeginImport();

                        this.SetProgressValue(30);
                        Dalie64Controller.Instance.ETSParameter.ReadFromXml(xmlDocument.DocumentElement);

                        this.SetProgressValue(50);
                        Dalie64Controller.Instance.ETSParameter.EndImport();

                        this.SetProgressValue(70);
                        // The controller reads its own data from the same root element, after the
                        // parameter import has ended.
                        Dalie64Controller.Instance.Initialize(xmlDocument.DocumentElement);

                        // The tabs are refreshed against the node that was selected before the
                        // import. The tree rebuild then selects a node again, which rebuilds the
                        // tabs once more through AfterSelect.
                        this.RefreshTabPages();

                        this.SetProgressValue(90);
                        this.CreateTreeNodes();

                        this.ResetProgressIndicator();
                    }
                }
            }

            Trace.Leave("ImportAll");
        }

        /// <summary>
        /// The clicked item's owner is the ContextMenuStrip whose Tag CreateTreeNodes set to an
        /// ETSECG or a Group, and the import goes into that object's parameters. A Tag holds only
        /// one of the two types, so at most one branch runs.
        /// </summary>
        private void ImportContextMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            ETSECG ecg = (sender as ToolStripItem).Owner.Tag as ETSECG;
            if (ecg != null)
            { this.ImportParameter(ecg.ETSParameter); }

            Group group = (sender as ToolStripItem).Owner.Tag as Group;
            if (group != null)
            { this.ImportParameter(group.ETSParameter); }
        }

        /// <summary>
        /// Uses the same owner-Tag lookup as the import handler, but exports the ECG's or group's
        /// parameters instead.
        /// </summary>
        private void ExportContextMenuStripMenuItem_Click(object sender, EventArgs e)
        {
            ETSECG ecg = (sender as ToolStripItem).Owner.Tag as ETSECG;
            if (ecg != null)
            { this.ExportParameter(ecg.ETSParameter); }

            Group group = (sender as ToolStripItem).Owner.Tag as Group;
            if (group != null)
            { this.ExportParameter(group.ETSParameter); }
        }

        /// <summary>
        /// The root node has no Tag, so choosing it gives null and ImportParameter returns at once.
        /// </summary>
        private void ImportSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ImportParameter(this.treeViewGroups.SelectedNode.Tag as ETSParameter);
        }

        private void ExportAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ExportParameter(Dalie64Controller.Instance.ETSParameter);
        }

        /// <summary>
        /// As with import, the root node yields null and ExportParameter does nothing.
        /// </summary>
        private void ExporSelectedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.ExportParameter(this.treeViewGroups.SelectedNode.Tag as ETSParameter);
        }

        /// <summary>
        /// Writes either one parameter or the full model to a file the user picks; a null parameter
        /// or a cancelled dialog writes nothing.
        /// </summary>
        private void ExportParameter(ETSParameter parameter)
        {
            if (parameter == null)
            { return; }

            Trace.Enter("ExoprtParameter");

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = Bratazo.LocalizedText.Get("DIALOG_EXPORT_TITLE", "Export");
                dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.InitialDirectory = Configuration.Instance.DataPath;
                dialog.FilterIndex = 1;

                if (dialog.ShowDialog() == DialogResult.OK && dialog.FileName != null)
                {
                    // A parameter whose Name ends in Select is saved on its own, as its ToXml
                    // document.
                    if (parameter != null && parameter.Name != null && parameter.Name.EndsWith("Select"))
                    {
                        XmlDocument xmlDocument = parameter.ToXml();
                        // The file is saved with whatever the SaveFileDialog returned, replacing
                        // any existing file at that path.
                        xmlDocument.Save(dialog.FileName);
                    }
                    else
                    {
                        // Any other parameter produces the full document: the controller's
                        // serialization with the complete ETSParameter tree written into its root
                        // element. Backup writes the same shape.
                        XmlDocument xmlDocument = Dalie64Controller.Instance.Serialize();
                        Dalie64Controller.Instance.ETSParameter.ToXml(xmlDocument.DocumentElement);
                        xmlDocument.Save(dialog.FileName);
                    }
                }
            }

            Trace.Leave("ExoprtParameter");
        }
        /// <summary>
        /// Imports one parameter subtree from a file into the given parameter, without
        /// reinitializing the controller, then rebuilds the tabs and the tree.
        /// </summary>
        private void ImportParameter(ETSParameter parameter)
        {
            if (parameter == null)
            { return; }

            Trace.Enter("ImportParameter");

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Bratazo.LocalizedText.Get("DIALOG_IMPORT_TITLE", "Import");
                dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.InitialDirectory = Configuration.Instance.DataPath;
                dialog.FilterIndex = 1;

                if (dialog.ShowDialog() == DialogResult.OK && dialog.FileName != null)
                {
                    using (new WaitCursor())
                    {
                        XmlDocument xmlDocument = LoadImportFile(dialog.FileName, "ImportParameter");
                        if (xmlDocument == null)
                        {
                            Trace.Leave("ImportParameter");
                            return;
                        }

                        // The null second argument is passed through to ImportFromXml as given;
                        // the Begin/End bracket matches the one ImportAll uses.
                        parameter.BeginImport();
                        parameter.ImportFromXml(xmlDocument.DocumentElement, null);
                        parameter.EndImport();

                        this.RefreshTabPages();

                        this.CreateTreeNodes();
                    }
                }
            }

            Trace.Leave("ImportParameter");
        }

        /// <summary>
        /// Runs SynchronizeETS and then ReadDescription on one connection, so both calls share the
        /// same device link before it is disposed. The tree and tabs are rebuilt only when both
        /// calls return.
        /// </summary>
        private void ReadDescription()
        {
            Trace.Enter("ReadDescription");

            using (new WaitCursor())
            {
                try
                {
                    using (IPDeviceConnection connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null,
                                                                                   Dalie64Controller.Instance.Port,
                                                                                   this.Handle,
                                                                                   this.Device))
                    {
                        Dalie64Controller.Instance.SynchronizeETS(connection, this);
                        Dalie64Controller.Instance.ReadDescription(connection, this);

                        
                        this.CreateTreeNodes();
                        this.RefreshTabPages();
                    }
                }
                catch (Exception ex)
                {
                    // Errors are reported with the same sync error texts that Synchronize uses.
                    Trace.WriteLine("ReadDescription", ex);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"),
                                   string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
                }

                this.ResetProgressIndicator();
            }

            Trace.Leave("ReadDescription");
        }

        /// <summary>
        /// Asks for a target file and hands it to Backup; a cancelled dialog writes nothing.
        /// </summary>
        private void BackupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Trace.Enter("BackupToolStripMenuItem_Click");

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Title = Bratazo.LocalizedText.Get("MENU_TOOLS_BACKUP", "Backup");
                dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.InitialDirectory = Configuration.Instance.DataPath;
                dialog.FilterIndex = 1;

                if (dialog.ShowDialog() == DialogResult.OK && dialog.FileName != null)
                {
                    this.Backup(dialog.FileName);
                }
            }

            Trace.Leave("BackupToolStripMenuItem_Click");
        }

        /// <summary>
        /// Asks for a source file and hands it to Restore, which asks for confirmation before
        /// loading it.
        /// </summary>
        private void RestoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Title = Bratazo.LocalizedText.Get("MENU_TOOLS_RESTORE", "Restore");
                dialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                dialog.InitialDirectory = Configuration.Instance.DataPath;
                dialog.FilterIndex = 1;

                if (dialog.ShowDialog() == DialogResult.OK && dialog.FileName != null)
                {
                    this.Restore(dialog.FileName);
                }
            }
        }

        /// <summary>
        /// Loads a file into the controller and its parameter tree, writes the result to the
        /// device, then rebuilds the view. The model is changed before the write, so after a failed
        /// write the file's data stays in memory and on screen.
        /// </summary>
        private void Restore(string filename)
        {
            Trace.Enter("Restore");

            // Any answer other than Yes returns before the file is opened.
            if (MessageBox.Show(Bratazo.LocalizedText.Get("MSGBOX_TEXT_CONFIRM", "All data will be overridden! \nAre you sure?"),
                                Bratazo.LocalizedText.Get("MSGBOX_TITLE_CONFIRM", "Confirmation"),
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                Trace.Leave("Restore", "User cancelled");
                return;
            }

            using (new WaitCursor())
            {
                this.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_STARTDATA", "Updating data"));
                this.SetProgressValue(10);

                XmlDocument document = new XmlDocument();
                // With no resolver set, the XmlDocument does not fetch external resources that the
                // file references.
                document.XmlResolver = null;
                document.Load(filename);

                // Controller data is initialized first, then the parameter tree is read from the
                // same root and EndImport is called.
                Dalie64Controller.Instance.Initialize(document.DocumentElement);
                Dalie64Controller.Instance.ETSParameter.ReadFromXml(document.DocumentElement);
                Dalie64Controller.Instance.ETSParameter.EndImport();
                try
                {
                    // Only opening the connection and the device write are inside this try;
                    // exceptions from the load above leave the method.
                    using (IPDeviceConnection connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null,
                                                                                   Dalie64Controller.Instance.Port,
                                                                                   this.Handle,
                                                                                   this.Device))
                    {
                        Dalie64Controller.Instance.Write(connection, this);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Synchronize", ex);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"),
                                   string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
                    // After an error the indicator is reset, and the code below then sets it to 70
                    // and 90 again while the view is rebuilt.
                    this.ResetProgressIndicator();                
                }
            }

            // Reached after a successful write and after a handled write error alike.
            this.SetProgressValue(70);

            this.RefreshTabPages();

            this.SetProgressValue(90);
            this.CreateTreeNodes();
            this.ResetProgressIndicator();

            Trace.Leave("Restore");
        }

        /// <summary>
        /// Reads everything from the device into the controller, then saves the controller's
        /// serialization plus the ETSParameter tree to the file. This is the same document shape as
        /// a full export from ExportParameter.
        /// </summary>
        private void Backup(string filename)
        {
            Trace.Enter("Backup");

            string text = Bratazo.LocalizedText.Get("MSGBOX_TEXT_CONFIRM", "All data will be ....! \nAre you sure?");

            // Any answer other than Yes ends the backup before a connection is opened.
            if (MessageBox.Show(text, Bratazo.LocalizedText.Get("MSGBOX_TITLE_CONFIRM", "Confirmation"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
            {
                Trace.Leave("Backup", "User cancelled");
                return;
            }

            using (new WaitCursor())
            {
                try
                {
                    this.SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_STARTDATA", "Updating data"));
                    this.SetProgressValue(10);
                    using (IPDeviceConnection connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null,
                                                                                   Dalie64Controller.Instance.Port,
                                                                                   this.Handle,
                                                                                   this.Device))
                    {
                        // ReadAll fills the model before Serialize, so the saved file reflects the
                        // model after the read. An exception while reading or saving skips the
                        // remaining steps and shows the sync error.
                        Dalie64Controller.Instance.ReadAll(connection, this);
                        XmlDocument xmlDocument = Dalie64Controller.Instance.Serialize();
                        Dalie64Controller.Instance.ETSParameter.ToXml(xmlDocument.DocumentElement);
                        xmlDocument.Save(filename);
                    }
                }
                catch (Exception)
                {
                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"),
                                   string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
                }

                this.ResetProgressIndicator();
            }
            
            // The tree is rebuilt on both the success and the error path; the tab pages are not
            // refreshed here.
            this.CreateTreeNodes();

           Trace.Leave("Backup");
        }
        /// <summary>
        /// Clears the manual highlight from the node being left, and AfterSelect paints the new
        /// one, so only one node carries the highlight colors at a time.
        /// </summary>
        private void TreeViewGroups_BeforeSelect(object sender, TreeViewCancelEventArgs e)
        {
            if (this.treeViewGroups.SelectedNode != null)
            {
                this.treeViewGroups.SelectedNode.BackColor = SystemColors.Window;
                this.treeViewGroups.SelectedNode.ForeColor = SystemColors.WindowText;
            }
        }

        private void TreeViewGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The root node's Tag is null, so selecting it clears the tab pages and creates none.
            ETSParameter etsParameter = (ETSParameter)e.Node.Tag;

            this.UpdateTabPages(etsParameter);
            this.treeViewGroups.SelectedNode.BackColor = SystemColors.Highlight;
            this.treeViewGroups.SelectedNode.ForeColor = SystemColors.HighlightText;

            // Only ECG nodes have an ETSECG in their menu Tag, so only they update SelectedItem
            // here; CreateTreeNodes uses SelectedItem to reselect that ECG after a rebuild.
            if (e.Node.ContextMenuStrip != null && e.Node.ContextMenuStrip.Tag is ETSECG)
            {
                this.SelectedItem = e.Node.ContextMenuStrip.Tag as ETSECG;
            }
        }

        /// <summary>
        /// Removes every tab page and builds new ones for the given parameter; a null parameter
        /// leaves the tab control empty.
        /// </summary>
        private void UpdateTabPages(ETSParameter etsParameter)
        {
            Trace.Enter("UpdateTabPages");

            using (new WaitCursor())
            {
                // The active control on a removed page would hand the focus to the TabControl while
                // its pages are gone, and Mono then asks for a missing tab, so the tree takes it.
                if (this.tabControlParameters.Contains(this.tabControlParameters.GetContainerControl().ActiveControl))
                { this.treeViewGroups.Select(); }

                this.tabControlParameters.TabPages.Clear();

                if (etsParameter == null)
                { return; }

                this.CreateTabPages(etsParameter);
            }

            Trace.Leave("UpdateTabPages");
        }

        /// <summary>
        /// Lets CreateTreeNodes and SetDeviceLabels queue themselves onto the UI thread with
        /// BeginInvoke. The call is asynchronous, so a caller on another thread returns before the
        /// tree or labels change.
        /// </summary>
        public delegate void InvokeDelegate();

        /// <summary>
        /// Rebuilds the whole tree from the controller: a root with Import All and Export All, then
        /// the settings node, then ECGs, then groups, with each node's Tag holding its
        /// ETSParameter. Every old node and context menu is discarded, so old node references are
        /// not valid afterwards.
        /// </summary>
        private void CreateTreeNodes()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new InvokeDelegate(CreateTreeNodes));
                return;
            }

            using (new WaitCursor())
            {
                this.treeViewGroups.Nodes.Clear();

                TreeNode rootNode = new TreeNode(Bratazo.LocalizedText.Get("HEADER_DALI", "DALI"));

                ContextMenuStrip contextMenuStripRoot = new ContextMenuStrip();
                contextMenuStripRoot.Items.Add(Bratazo.LocalizedText.Get("DIALOG_IMPORT_ALL_TITLE", "Import All"),
                                               Resources.import_all, this.ImportAllToolStripMenuItem_Click);
                contextMenuStripRoot.Items.Add(Bratazo.LocalizedText.Get("DIALOG_EXPORT_ALL_TITLE", "Export All"),
                                               Resources.export_all, this.ExportAllToolStripMenuItem_Click);

                rootNode.ContextMenuStrip = contextMenuStripRoot;

                this.treeViewGroups.Nodes.Add(rootNode);

                TreeNode selectedTreeNode = null;
                // The settings node is added first under the root, so the ECG and group nodes that
                // follow start at index 1.
                TreeNode settingsTreeNode = new TreeNode(Dalie64Controller.Instance.ETSSettingsParameter.DeviceParameter.Parameter.Description);
                settingsTreeNode.Tag = Dalie64Controller.Instance.ETSSettingsParameter;
                settingsTreeNode.SelectedImageIndex = settingsTreeNode.ImageIndex = 6;
                rootNode.Nodes.Add(settingsTreeNode);

                foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
                {
                    // Pending window messages are processed for each ECG, so other event handlers
                    // can run while the tree is only half built.
                    Application.DoEvents();

                    // An ECGSelect of 0 hides the ECG outside extended mode. In extended mode the
                    // ECG is shown and its ECGSelect is set to 1, so building the tree changes the
                    // model.
                    if (ecg.ECGSelect == 0)
                    {
                        if (Configuration.Instance.ExtendedMode == false)
                            continue;

                        ecg.ECGSelect = 1;
                    }
                    TreeNode ecgTreeNode = new TreeNode(ecg.Name);

                    if (!string.IsNullOrEmpty(ecg.Description))
                    { ecgTreeNode.Text += " (" + ecg.Description + ")"; }

                    // ECGs in a group get a bold font and, when the group object is set, a tooltip
                    // with the group's name; other ECGs get a regular font.
                    if (ecg.HasGroup)
                    {
                        ecgTreeNode.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Bold);

                        if (ecg.Group != null)
                        { ecgTreeNode.ToolTipText = ecg.Group.Name; }
                    }
                    else
                    { ecgTreeNode.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Regular); }

                    // The node's Tag feeds the tab pages, while the context menu's Tag set below
                    // holds the ECG itself for the import, export and value-change handlers.
                    ecgTreeNode.Tag = ecg.ETSParameter;
                    ecgTreeNode.SelectedImageIndex = ecgTreeNode.ImageIndex = ecg.ImageIndex;

                    ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                    contextMenuStrip.Items.Add(Bratazo.LocalizedText.Get("DIALOG_IMPORT_TITLE", "Import"),
                                               Resources.import, this.ImportContextMenuStripMenuItem_Click);
                    contextMenuStrip.Items.Add(Bratazo.LocalizedText.Get("DIALOG_EXPORT_TITLE", "Export"),
                                               Resources.export, this.ExportContextMenuStripMenuItem_Click);
                    contextMenuStrip.Tag = ecg;

                    ecgTreeNode.ContextMenuStrip = contextMenuStrip;

                    // With HideECG set, only ECGs that have a description or a group (GroupIndex 0
                    // is Group 1) are added. A remembered ECG that is hidden cannot be reselected.
                    if (Configuration.Instance.HideECG)
                    {
                        if (!string.IsNullOrEmpty(ecg.Description) || ecg.GroupIndex >= 0)
                        {
                            rootNode.Nodes.Add(ecgTreeNode);

                            if (this.SelectedItem == ecg)
                            { selectedTreeNode = ecgTreeNode; }
                        }
                    }
                    else
                    {
                        rootNode.Nodes.Add(ecgTreeNode);

                        if (this.SelectedItem == ecg)
                        { selectedTreeNode = ecgTreeNode; }
                    }
                }

                // Groups are added after all ECGs, with no ExtendedMode or HideECG condition.
                foreach (Group group in Dalie64Controller.Instance.Groups)
                {
                    Application.DoEvents();
                    TreeNode groupTreeNode = new TreeNode(group.Name);

                    groupTreeNode.Tag = group.ETSParameter;
                    groupTreeNode.SelectedImageIndex = groupTreeNode.ImageIndex = 3;

                    if (!string.IsNullOrEmpty(group.Description))
                    { groupTreeNode.Text += " (" + group.Description + ")"; }

                    groupTreeNode.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Regular);

                    ContextMenuStrip contextMenuStrip = new ContextMenuStrip();
                    contextMenuStrip.Items.Add("Import", Resources.import, this.ImportContextMenuStripMenuItem_Click);
                    contextMenuStrip.Items.Add("Export", Resources.export, this.ExportContextMenuStripMenuItem_Click);
                    contextMenuStrip.Tag = group;

                    groupTreeNode.ContextMenuStrip = contextMenuStrip;

                    if (this.SelectedItem == group)
                    { selectedTreeNode = groupTreeNode; }

                    rootNode.Nodes.Add(groupTreeNode);
                }

                // When SelectedItem matched no node, the settings node at index 0 is selected.
                // Setting SelectedNode raises AfterSelect, which rebuilds the tab pages.
                rootNode.Expand();

                if (selectedTreeNode != null)
                { this.treeViewGroups.SelectedNode = selectedTreeNode; }
                else if (rootNode.Nodes.Count > 0)
                { this.treeViewGroups.SelectedNode = rootNode.Nodes[0]; }
            }
        }

        /// <summary>
        /// Walks the parameter tree depth-first. A child flagged as a page parameter starts a new
        /// ParameterTabPage, and that page receives the dependent device parameters of the non-page
        /// children that follow it, up to the next page. Example: children Page A, x, y, Page B, z
        /// give A the dependents of x and y, and give B those of z. Children before the first page
        /// add nothing at this level, but every child is still recursed into, and each recursive
        /// call keeps its own list.
        /// </summary>
        private void CreateTabPages(ETSParameter etsParameter)
        {
            if (etsParameter == null || etsParameter.Children.Length == 0)
            { return; }

            Trace.Enter("CreateTabPages");

            List<EIBA.Interop.EtecDOM.IDeviceParameter> dependentParameters = new List<EIBA.Interop.EtecDOM.IDeviceParameter>();
            ParameterTabPage lastTabPage = null;

            foreach (ETSParameter child in etsParameter.Children)
            {
                if (child.DeviceParameter.Parameter.IsPageParameter)
                {
                    if (lastTabPage != null)
                    {
                        // Closes off the previous page before starting the next; ToArray copies
                        // the list, and clearing it keeps dependents from carrying over to the
                        // next page.
                        lastTabPage.DependentParameters = dependentParameters.ToArray();
                        dependentParameters.Clear();
                    }

                    lastTabPage = new ParameterTabPage(child.DeviceParameter.Parameter.Description);
                    lastTabPage.ValueChanged += new ParameterTabPage.ValueChangedEventHandler(this.TabPage_ValueChanged);

                    // A hidden page still gets its dependents and the ValueChanged handler, but it
                    // is not added to the tab control.
                    if (child.DeviceParameter.Visible)
                    { this.tabControlParameters.TabPages.Add(lastTabPage); }
                }
                else if (lastTabPage != null)
                { dependentParameters.AddRange(ETSParameter.GetDependentDeviceParameter(child)); }

                this.CreateTabPages(child);
            }

            // The last page receives whatever was collected after it.
            if (lastTabPage != null)
            { lastTabPage.DependentParameters = dependentParameters.ToArray(); }

            Trace.Leave("CreateTabPages");
        }

        /// <summary>
        /// Handles a value change on any tab page. It remembers which control had focus and
        /// rebuilds the tabs, then applies side effects chosen by the suffix or name of the changed
        /// parameter.
        /// </summary>
        private void TabPage_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            Trace.Enter("TabPage_ValueChanged");

            TabPage tabPage = (TabPage)sender;

            // Only direct children of the page are checked; if none of them has focus,
            // focusedControlTabIndex keeps its previous value.
            for (int i = 0; i < tabPage.Controls.Count; i++)
            {
                Control control = tabPage.Controls[i];

                if (control.Focused)
                {
                    this.focusedControlTabIndex = control.TabIndex;
                    break;
                }
            }

            this.RefreshTabPages();

            // The ECG comes from the selected node's context menu Tag; for group, settings and
            // root nodes it stays null.
            ETSECG ecg = null;
            if (this.treeViewGroups.SelectedNode != null && this.treeViewGroups.SelectedNode.ContextMenuStrip != null && this.treeViewGroups.SelectedNode.ContextMenuStrip.Tag != null)
            {
                ecg = this.treeViewGroups.SelectedNode.ContextMenuStrip.Tag as ETSECG;
            }

            // check if ECG has battery connected
            if (e.DeviceParameter.Parameter.Name.EndsWith("EMwithCBat"))
            {
                // A value of 1 switches the node to image 7 and sets CentralBattery to 1. Any
                // other value gives image 1 and 0. Only the node's icon changes; the tree is not
                // rebuilt.
                if (Convert.ToInt32(e.DeviceParameter.Value) == 1)
                {
                    treeViewGroups.SelectedNode.ImageIndex = 7;
                    treeViewGroups.SelectedNode.SelectedImageIndex = 7;
                    ecg.CentralBattery = 1;
                }
                else
                {
                    treeViewGroups.SelectedNode.ImageIndex = 1;
                    treeViewGroups.SelectedNode.SelectedImageIndex = 1;
                    ecg.CentralBattery = 0;
                }
            }
            else if (e.DeviceParameter.Parameter.Name.EndsWith("EMConvTyp"))
            {
                if (ecg != null)
                { ecg.ValidateGroupAssignment(); }

                // CreateTreeNodes replaces every node, so the selection is found again by the old
                // node's position under the root. Index 0 is the settings node, so the first ECG
                // shown has index 1.
                int selectedIndex = this.treeViewGroups.SelectedNode.Index;
                this.CreateTreeNodes();
                this.treeViewGroups.SelectedNode = this.treeViewGroups.Nodes[0].Nodes[selectedIndex];
            }
            else if (e.DeviceParameter.Parameter.Name.EndsWith("ECG Type"))
            {
                // Handled like a converter type change: validate the ECG's group assignment,
                // rebuild the tree, and reselect by position.
                if (ecg != null)
                { ecg.ValidateGroupAssignment(); }

                int selectedIndex = this.treeViewGroups.SelectedNode.Index;
                this.CreateTreeNodes();
                this.treeViewGroups.SelectedNode = this.treeViewGroups.Nodes[0].Nodes[selectedIndex];
            }
            else if (e.DeviceParameter.Parameter.Name == "GroupAssign" && ecg != null)
            {
                // The assignment is validated, passed to the controller, and the tree is rebuilt
                // so the ECG's font and group tooltip match the new state.
                ecg.ValidateGroupAssignment();
                Dalie64Controller.Instance.UpdateGroupAssignment(this.treeViewGroups.SelectedNode.ContextMenuStrip.Tag as ETSECG);
                int selectedIndex = this.treeViewGroups.SelectedNode.Index;
                this.CreateTreeNodes();
                this.treeViewGroups.SelectedNode = this.treeViewGroups.Nodes[0].Nodes[selectedIndex];
            }

            Trace.Leave("TabPage_ValueChanged");
        }
        
        /// <summary>
        /// Rebuilds the tab pages for the selected node and returns to the tab with the same text.
        /// Nothing happens when no node or no tab is selected, so a node that shows no pages is not
        /// rebuilt here.
        /// </summary>
        private void RefreshTabPages()
        {
            if (this.treeViewGroups.SelectedNode == null)
            { return; }

            if (this.tabControlParameters.SelectedTab == null)
            { return; }

            string selectedTab = this.tabControlParameters.SelectedTab.Text;
            ETSParameter etsParameter = (ETSParameter)this.treeViewGroups.SelectedNode.Tag;
            this.UpdateTabPages(etsParameter);

            foreach (TabPage tabPage in this.tabControlParameters.TabPages)
            {
                // Tabs are matched by caption, so the first page with the old text is the one
                // selected.
                if (tabPage.Text == selectedTab)
                {
                    this.tabControlParameters.SelectedTab = tabPage;

                    if (this.focusedControlTabIndex < 0)
                    { break; }

                    Application.DoEvents();

                    for (int i = 0; i < tabPage.Controls.Count; i++)
                    {
                        Control control = tabPage.Controls[i];

                        // Focus goes to the control after the first one, in collection order,
                        // whose TabIndex exceeds the stored value. Example: a stored value of 3
                        // and controls with TabIndex 0 to 5 in that order stop the loop at 4, and
                        // GetNextControl then selects 5.
                        if (control.TabIndex > this.focusedControlTabIndex)
                        {
                            // When the found control is the last one, the focus stays put.
                            Control nextControl = tabPage.GetNextControl(control, true);
                            if (nextControl != null)
                            { nextControl.Select(); }
                            break;
                        }
                    }

                    // The stored index is used once; it stays set only when no tab matched the old
                    // text.
                    this.focusedControlTabIndex = -1;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies the device's address, last download, last modified and program name into the
        /// labels, moving to the UI thread first when needed.
        /// </summary>
        private void SetDeviceLabels()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new InvokeDelegate(SetDeviceLabels));
                return;
            }

            this.labelDeviceIndividualAddress.Text = Device.IndividualAddressText;
            this.labelDeviceLastDownload.Text = Device.LastDownload.ToString();

            this.labelDeviceLastModified.Text = Device.LastModified.ToString();
            this.labelDeviceProgramName.Text = Device.ProgramName;
        }

        private void ButtonSync_Click(object sender, EventArgs e)
        {
            this.Synchronize();
        }

        /// <summary>
        /// Designer container; it owns the tree's image list and is disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeViewGroups;
        private System.Windows.Forms.TabControl tabControlParameters;
        private System.Windows.Forms.ImageList imageListTreeView;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label labelDeviceIndividualAddressTitle;
        private System.Windows.Forms.Label labelDeviceLastModifiedTitle;
        private System.Windows.Forms.Label labelDeviceLastDownloadTitle;
        private System.Windows.Forms.Label labelDeviceProgramNameTitle;
        private System.Windows.Forms.Label labelDeviceIndividualAddress;
        private System.Windows.Forms.Label labelDeviceLastModified;
        private System.Windows.Forms.Label labelDeviceLastDownload;
        private System.Windows.Forms.Label labelDeviceProgramName;
        private System.Windows.Forms.Button buttonSync;

        /// <summary>
        /// Disposes the designer components when called from Dispose(), then lets the base class
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the designer layout: a split container with the tree on the left, and the tab
        /// control above the device info box on the right. The image list supplies the tree icons
        /// by index; CreateTreeNodes uses 3 for groups and 6 for the settings node, and the battery
        /// handling uses 1 and 7. It also wires the tree selection events and the Sync button.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParameterView));
            this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewGroups = new System.Windows.Forms.TreeView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonSync = new System.Windows.Forms.Button();
            this.labelDeviceIndividualAddressTitle = new System.Windows.Forms.Label();
            this.labelDeviceLastModifiedTitle = new System.Windows.Forms.Label();
            this.labelDeviceLastDownloadTitle = new System.Windows.Forms.Label();
            this.labelDeviceProgramNameTitle = new System.Windows.Forms.Label();
            this.labelDeviceIndividualAddress = new System.Windows.Forms.Label();
            this.labelDeviceLastModified = new System.Windows.Forms.Label();
            this.labelDeviceLastDownload = new System.Windows.Forms.Label();
            this.labelDeviceProgramName = new System.Windows.Forms.Label();
            this.tabControlParameters = new System.Windows.Forms.TabControl();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListTreeView
            // 
            this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
            this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTreeView.Images.SetKeyName(0, "hutschienengerät.png");
            this.imageListTreeView.Images.SetKeyName(1, "evg.png");
            this.imageListTreeView.Images.SetKeyName(2, "clip.png");
            this.imageListTreeView.Images.SetKeyName(3, "group.gif");
            this.imageListTreeView.Images.SetKeyName(4, "EVG_Batterie_schalter.png");
            this.imageListTreeView.Images.SetKeyName(5, "EVG_Batterie.png");
            this.imageListTreeView.Images.SetKeyName(6, "options.gif");
            this.imageListTreeView.Images.SetKeyName(7, "EVG_Batterie_zentra.png");
            this.imageListTreeView.Images.SetKeyName(8, "RGB1.PNG");
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeViewGroups);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel2.Controls.Add(this.tabControlParameters);
            this.splitContainer1.Size = new System.Drawing.Size(820, 460);
            this.splitContainer1.SplitterDistance = 190;
            this.splitContainer1.TabIndex = 9;
            // 
            // treeViewGroups
            // 
            this.treeViewGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewGroups.ImageIndex = 0;
            this.treeViewGroups.ImageList = this.imageListTreeView;
            this.treeViewGroups.Location = new System.Drawing.Point(4, 2);
            this.treeViewGroups.Name = "treeViewGroups";
            this.treeViewGroups.SelectedImageIndex = 0;
            this.treeViewGroups.Size = new System.Drawing.Size(184, 456);
            this.treeViewGroups.TabIndex = 2;
            this.treeViewGroups.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.TreeViewGroups_BeforeSelect);
            this.treeViewGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewGroups_AfterSelect);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.buttonSync);
            this.groupBox1.Controls.Add(this.labelDeviceIndividualAddressTitle);
            this.groupBox1.Controls.Add(this.labelDeviceLastModifiedTitle);
            this.groupBox1.Controls.Add(this.labelDeviceLastDownloadTitle);
            this.groupBox1.Controls.Add(this.labelDeviceProgramNameTitle);
            this.groupBox1.Controls.Add(this.labelDeviceIndividualAddress);
            this.groupBox1.Controls.Add(this.labelDeviceLastModified);
            this.groupBox1.Controls.Add(this.labelDeviceLastDownload);
            this.groupBox1.Controls.Add(this.labelDeviceProgramName);
            this.groupBox1.Location = new System.Drawing.Point(3, 360);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(616, 88);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.UseCompatibleTextRendering = true;
            // 
            // buttonSync
            // 
            this.buttonSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSync.Location = new System.Drawing.Point(484, 55);
            this.buttonSync.Name = "buttonSync";
            this.buttonSync.Size = new System.Drawing.Size(115, 24);
            this.buttonSync.TabIndex = 16;
            this.buttonSync.Text = "Sync";
            this.buttonSync.UseVisualStyleBackColor = true;
            this.buttonSync.Click += new System.EventHandler(this.ButtonSync_Click);
            // 
            // labelDeviceIndividualAddressTitle
            // 
            this.labelDeviceIndividualAddressTitle.Location = new System.Drawing.Point(348, 16);
            this.labelDeviceIndividualAddressTitle.Name = "labelDeviceIndividualAddressTitle";
            this.labelDeviceIndividualAddressTitle.Size = new System.Drawing.Size(94, 13);
            this.labelDeviceIndividualAddressTitle.TabIndex = 15;
            this.labelDeviceIndividualAddressTitle.Text = "label4";
            // 
            // labelDeviceLastModifiedTitle
            // 
            this.labelDeviceLastModifiedTitle.Location = new System.Drawing.Point(16, 61);
            this.labelDeviceLastModifiedTitle.Name = "labelDeviceLastModifiedTitle";
            this.labelDeviceLastModifiedTitle.Size = new System.Drawing.Size(107, 13);
            this.labelDeviceLastModifiedTitle.TabIndex = 14;
            this.labelDeviceLastModifiedTitle.Text = "label3";
            // 
            // labelDeviceLastDownloadTitle
            // 
            this.labelDeviceLastDownloadTitle.Location = new System.Drawing.Point(16, 38);
            this.labelDeviceLastDownloadTitle.Name = "labelDeviceLastDownloadTitle";
            this.labelDeviceLastDownloadTitle.Size = new System.Drawing.Size(107, 13);
            this.labelDeviceLastDownloadTitle.TabIndex = 13;
            this.labelDeviceLastDownloadTitle.Text = "label2";
            // 
            // labelDeviceProgramNameTitle
            // 
            this.labelDeviceProgramNameTitle.Location = new System.Drawing.Point(16, 16);
            this.labelDeviceProgramNameTitle.Name = "labelDeviceProgramNameTitle";
            this.labelDeviceProgramNameTitle.Size = new System.Drawing.Size(104, 13);
            this.labelDeviceProgramNameTitle.TabIndex = 12;
            this.labelDeviceProgramNameTitle.Text = "label1";
            // 
            // labelDeviceIndividualAddress
            // 
            this.labelDeviceIndividualAddress.AutoSize = true;
            this.labelDeviceIndividualAddress.Location = new System.Drawing.Point(448, 16);
            this.labelDeviceIndividualAddress.Name = "labelDeviceIndividualAddress";
            this.labelDeviceIndividualAddress.Size = new System.Drawing.Size(90, 13);
            this.labelDeviceIndividualAddress.TabIndex = 11;
            this.labelDeviceIndividualAddress.Text = "IndividualAddress";
            // 
            // labelDeviceLastModified
            // 
            this.labelDeviceLastModified.AutoSize = true;
            this.labelDeviceLastModified.Location = new System.Drawing.Point(129, 61);
            this.labelDeviceLastModified.Name = "labelDeviceLastModified";
            this.labelDeviceLastModified.Size = new System.Drawing.Size(67, 13);
            this.labelDeviceLastModified.TabIndex = 10;
            this.labelDeviceLastModified.Text = "LastModified";
            // 
            // labelDeviceLastDownload
            // 
            this.labelDeviceLastDownload.AutoSize = true;
            this.labelDeviceLastDownload.Location = new System.Drawing.Point(129, 38);
            this.labelDeviceLastDownload.Name = "labelDeviceLastDownload";
            this.labelDeviceLastDownload.Size = new System.Drawing.Size(75, 13);
            this.labelDeviceLastDownload.TabIndex = 9;
            this.labelDeviceLastDownload.Text = "LastDownload";
            // 
            // labelDeviceProgramName
            // 
            this.labelDeviceProgramName.AutoSize = true;
            this.labelDeviceProgramName.Location = new System.Drawing.Point(129, 16);
            this.labelDeviceProgramName.Name = "labelDeviceProgramName";
            this.labelDeviceProgramName.Size = new System.Drawing.Size(74, 13);
            this.labelDeviceProgramName.TabIndex = 8;
            this.labelDeviceProgramName.Text = "ProgramName";
            // 
            // tabControlParameters
            // 
            this.tabControlParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControlParameters.Location = new System.Drawing.Point(2, 4);
            this.tabControlParameters.Name = "tabControlParameters";
            this.tabControlParameters.SelectedIndex = 0;
            this.tabControlParameters.Size = new System.Drawing.Size(620, 350);
            this.tabControlParameters.TabIndex = 8;
            // 
            // ParameterView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "ParameterView";
            this.Size = new System.Drawing.Size(820, 460);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
