/*
 * Drives an interactive commissioning screen over the shared Dalie64Controller. A grid lists the
 * controller's planned ECGs, the left tree shows them by group, and the right tree lists gateway
 * device ECGs that no row targets yet. Dragging a device onto a grid row makes a copy of it that
 * row's target, and dragging rows or tree ECGs moves them between groups or back to the device
 * list. Every command goes through one lazily created DeviceConnection. After a sync or a drop,
 * the trees and grid are rebuilt from the controller's lists, with _additionalTargets, _synced,
 * DraggedIndex and _lastUpdateRow carried between those rebuilds.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace BRATAZO.Dalie64PlugIn.Commisioning
{
    /// <summary>
    /// CommisioningView
    /// </summary>
    public partial class CommisioningView : ContentView
    {
        /// <summary>
        /// Identity marker placed in the Tag of the "Not Assigned" group-tree node. Drag and
        /// refresh code compares Tags against it by reference to tell that node apart from Group
        /// nodes and from the root, whose Tag is null.
        /// </summary>
        private static object NOTASSIGNED_TAG = new object();
        /// <summary>
        /// Created on first use by the Connection property. It is disposed and set back to null in
        /// ViewDidDisappear and whenever the controller's IP, Port or IPEnabled changes, so the
        /// next access builds a connection with the current settings.
        /// </summary>
        private DeviceConnection _connection = null;

        /// <summary>
        /// Device ECGs, keyed by their Index, that a grid row targeted with GroupIndex 32 before
        /// another device was dropped on that row. UpdateDeviceList consults it to decide whether
        /// such a device is listed again. Synchronize, NewInstallation and PostInstallation clear
        /// it.
        /// </summary>
        private Dictionary<int, DeviceECG> _additionalTargets = new Dictionary<int, DeviceECG>();

        /// <summary>
        /// Menu items are built in the constructor and handed to the host through
        /// ToolStripMenuItems. SetTexts replaces most of their captions with localized text.
        /// </summary>
        private ToolStripMenuItem importToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripMenuItem syncToolStripMenuItem;
        private ToolStripMenuItem downloadToolStripMenuItem;
        private ToolStripMenuItem commsioningToolStripMenuItem;
        private ToolStripMenuItem postCommsioningToolStripMenuItem;

        /// <summary>
        /// Set to true only after Synchronize succeeds. Until then, device nodes and flag cells are
        /// drawn in gray instead of their state colors.
        /// </summary>
        private bool _synced;
        /// <summary>
        /// Position of the last node dragged out of the device tree. UpdateDeviceList reselects the
        /// node now at that position, so the next device moves up under the cursor.
        /// </summary>
        private int DraggedIndex;
        /// <summary>
        /// Grid row that last received a dropped device; DataGridView_CellFormatting colors its
        /// image cell aquamarine. The value -1 highlights no row, and Commissioning resets to it.
        /// </summary>
        private int _lastUpdateRow = -1;
        /// <summary>
        /// Column index captured on Ctrl+C in an editing cell. Ctrl+V only splits clipboard text by
        /// tabs while this is 0 or more.
        /// </summary>
        private int SelectedFieldIndex = -1;
        /// <summary>
        /// Most recently selected item from the grid or either tree. The selection handlers write
        /// it.
        /// </summary>
        private ControllerItem _selectedItemToSwitch;
        private bool _lastDownloadFailed;
        /// <summary>
        /// Re-entry guard for Commissioning. It is set while a run is in progress, so a second
        /// click returns at once.
        /// </summary>
        private bool _commisioningIsRunning;

        /// <summary>
        /// CommisioningView
        /// </summary>
        public CommisioningView()
        {
            // InitializeComponent must run first, because every line below uses controls it
            // creates.
            InitializeComponent();

            ToolTip tp = new ToolTip();
            tp.SetToolTip(this.buttonAddDummy, Bratazo.LocalizedText.Get("BUTTON_ADDDUMMY_TOOLTIP", "Add Dummy ECG"));


            // File and tools menu items are created in code here. Their Size values only seed the
            // layout, and SetTexts later overwrites the hard-coded captions of the tools entries.
            exportToolStripMenuItem = new ToolStripMenuItem();
            exportToolStripMenuItem.Image = Properties.Resources.export_all;
            exportToolStripMenuItem.Name = "exportToolStripMenuItem";
            exportToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            exportToolStripMenuItem.Text = "Export";
            exportToolStripMenuItem.Click += new System.EventHandler(ExportToolStripMenuItem_Click);

            importToolStripMenuItem = new ToolStripMenuItem();
            importToolStripMenuItem.Image = Properties.Resources.import_all;
            importToolStripMenuItem.Name = "importToolStripMenuItem";
            importToolStripMenuItem.Size = new System.Drawing.Size(126, 22);
            importToolStripMenuItem.Text = "Import";
            importToolStripMenuItem.Click += new System.EventHandler(ImportToolStripMenuItem_Click);


            syncToolStripMenuItem = new ToolStripMenuItem();
            syncToolStripMenuItem.Image = Properties.Resources.refresh;
            syncToolStripMenuItem.Name = "syncToolStripMenuItem";
            syncToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            syncToolStripMenuItem.Text = "Sync";
            syncToolStripMenuItem.Click += new System.EventHandler(this.SyncToolStripMenuItem_Click);

            downloadToolStripMenuItem = new ToolStripMenuItem();
            downloadToolStripMenuItem.Image = Properties.Resources.refresh;
            downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            downloadToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            downloadToolStripMenuItem.Text = "Commissioning";
            downloadToolStripMenuItem.Click += new System.EventHandler(this.DownloadToolStripMenuItem_Click);


            commsioningToolStripMenuItem = new ToolStripMenuItem();
            commsioningToolStripMenuItem.Name = "commsioningToolStripMenuItem";
            commsioningToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            commsioningToolStripMenuItem.Text = "New Installation";
            commsioningToolStripMenuItem.Click += new System.EventHandler(this.CommsioningToolStripMenuItem_Click);

            postCommsioningToolStripMenuItem = new ToolStripMenuItem();
            postCommsioningToolStripMenuItem.Name = "postCommsioningToolStripMenuItem";
            postCommsioningToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            postCommsioningToolStripMenuItem.Text = "Post Installation";
            postCommsioningToolStripMenuItem.Click += new System.EventHandler(this.PostCommsioningToolStripMenuItem_Click);

            // Attaches the formatting, binding, editing-key and drag-and-drop handlers. Drags run
            // from the device tree to the grid, from grid rows or group-tree ECGs to the group
            // tree, and from single ECGs of either source back to the device tree.
            dataGridView.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.DataGridView_CellFormatting);
            dataGridView.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.DataGridView_DataBindingComplete);
            dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            dataGridView.EditingControlKeyDown += new KeyEventHandler(this.DataGridView_EditingControlKeyDown);
            treeViewDeviceECGs.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.TreeViewDeviceECGs_ItemDrag);
            dataGridView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DataGridView_MouseMove);
            dataGridView.DragDrop += new System.Windows.Forms.DragEventHandler(this.DataGridView_DragDrop);
            dataGridView.DragEnter += new System.Windows.Forms.DragEventHandler(this.DataGridView_DragEnter);
            dataGridView.DragLeave += new System.EventHandler(this.DataGridView_DragLeave);
            dataGridView.DragOver += new System.Windows.Forms.DragEventHandler(this.DataGridView_DragOver);
            treeViewGroups.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.TreeViewGroups_ItemDrag);
            treeViewGroups.DragDrop += new System.Windows.Forms.DragEventHandler(this.TreeViewGroups_DragDrop);
            treeViewGroups.DragEnter += new System.Windows.Forms.DragEventHandler(this.TreeViewGroups_DragEnter);
            treeViewGroups.DragLeave += new System.EventHandler(this.TreeViewGroups_DragLeave);
            treeViewGroups.DragOver += new System.Windows.Forms.DragEventHandler(this.TreeViewGroups_DragOver);
            treeViewDeviceECGs.DragEnter += new System.Windows.Forms.DragEventHandler(this.TreeViewDeviceECGs_DragEnter);
            treeViewDeviceECGs.DragDrop += new System.Windows.Forms.DragEventHandler(this.TreeViewDeviceECGs_DragDrop);

            // Subscribes to the shared controller so that a change of IP, Port or IPEnabled
            // disposes the cached connection.
            Dalie64Controller.Instance.PropertyChanged += new PropertyChangedEventHandler(this.Dalie64Controller_PropertyChanged);
        }

        /// <summary>
        /// SetTexts
        /// </summary>
        protected override void SetTexts()
        {

            // Dummy button visibility follows the configuration on every text refresh. Whether the
            // button is enabled is decided separately in UpdateDeviceList.
            if (Configuration.Instance.UseDummy)
            {
                // add Dummy-Button
                buttonAddDummy.Visible = true;
            }
            else
            {
                // remove Dummy-Button
                buttonAddDummy.Visible = false;
            }

            
            base.SetTexts();
            // Each caption is fetched by a localization key, with a default text passed alongside
            // it.
            commsioningToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_COMMISIONING", "New Installation");
            postCommsioningToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_POSTCOMMISIONING", "Post Installation");
            syncToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_SYNC", "Sync");
            downloadToolStripMenuItem.Text = Bratazo.LocalizedText.Get("MENU_TOOLS_DOWNLOAD", "Commissioning");
            buttonCommissioning.Text = Bratazo.LocalizedText.Get("BUTTON_COMMISSIONING", "Commissioning");
            labelDatagridTitle.Text = Bratazo.LocalizedText.Get("DATAGRID_TITLE", "ECG Work List");

            checkBoxAutoFlash.Text = Bratazo.LocalizedText.Get("CHECKBOX_AUTOFLASH", "Automatic Blinking Mode");
            buttonSync.Text = Bratazo.LocalizedText.Get("BUTTON_SYNC", "Sync");
        }

        /// <summary>
        /// ViewDidAppear
        /// </summary>
        public override void ViewDidAppear()
        {
            // Rebuild order is group tree, device list, then grid. InitializeDataGridView reads
            // SelectedItem before it clears the columns, so the selection survives.
            base.ViewDidAppear();
            UpdateTreeView();
            UpdateDeviceList();
            InitializeDataGridView();
        }

        /// <summary>
        /// ViewDidDisappear
        /// </summary>
        public override void ViewDidDisappear()
        {
            // Disposing here means the next command after the view reappears opens a fresh
            // connection through the Connection property.
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;

            }

            base.ViewDidDisappear();
        }

        /// <summary>
        /// ToolStripMenuItems
        /// </summary>
        public override Dictionary<string, ToolStripItem[]> ToolStripMenuItems
        {
            get
            {
                // A new dictionary and a new separator are built on every read. File receives
                // Import and Export; Tools receives Sync, Commissioning, a separator, New
                // Installation and Post Installation.
                Dictionary<string, ToolStripItem[]> items = new Dictionary<string, ToolStripItem[]>();
                items.Add(MENUKEY_FILE, new ToolStripItem[] { importToolStripMenuItem, exportToolStripMenuItem });
                items.Add(MENUKEY_TOOLS, new ToolStripItem[] { syncToolStripMenuItem, 
                                                               downloadToolStripMenuItem, 
                                                               new ToolStripSeparator(), 
                                                               commsioningToolStripMenuItem, 
                                                               postCommsioningToolStripMenuItem });
                return items;
            }
        }

        /// <summary>
        /// Connection
        /// </summary>
        private DeviceConnection Connection
        {
            get
            {
                // Lazy creation. The IP is passed as null when IPEnabled is false, together with
                // the port, this control's window Handle and Device. Reading Handle creates the
                // window handle if it does not exist yet.
                if (_connection == null)
                {
                    _connection = new IPDeviceConnection(Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null, Dalie64Controller.Instance.Port, Handle, Device);
                }

                return _connection;
            }
        }


        #region DataGridView

        /// <summary>
        /// Initialisiert das Grid
        /// </summary>
        private void InitializeDataGridView()
        {
            // Remember the selected controller item now, because clearing the columns and
            // rebinding drops the grid's selection.
            ControllerItem selected = SelectedItem;
            // Columns are defined by hand. With AutoGenerateColumns off, only the columns added
            // below appear.
            this.dataGridView.AutoGenerateColumns = false;
            this.dataGridView.Columns.Clear();


            // The image column is unbound. DataGridView_DataBindingComplete fills its cells from
            // imageListTreeView.
            DataGridViewImageColumn imageColumn = new DataGridViewImageColumn();
            imageColumn.ImageLayout = DataGridViewImageCellLayout.Normal;
            imageColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.DisplayedCells;
            DataGridViewTextBoxColumn flagColumn = new DataGridViewTextBoxColumn();
            flagColumn.DataPropertyName = "FlagName";
            flagColumn.ReadOnly = true;
            flagColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_FLAG_TEXT", "Flag");
            flagColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            DataGridViewTextBoxColumn typeColumn = new DataGridViewTextBoxColumn();
            typeColumn.DataPropertyName = "TypeString";
            typeColumn.ReadOnly = true;
            typeColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_TYPE_TEXT", "Type");
            typeColumn.Width = 50;
            DataGridViewTextBoxColumn numberColumn = new DataGridViewTextBoxColumn();
            numberColumn.DataPropertyName = "Number";
            numberColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_NUMBER_TEXT", "ECG No.");
            numberColumn.ReadOnly = true;
            numberColumn.Width = 50;
            numberColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.DataPropertyName = "Name";
            nameColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_NAME_TEXT", "ECG Name");
            nameColumn.ReadOnly = true;
            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            nameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DataGridViewTextBoxColumn descColumn = new DataGridViewTextBoxColumn();
            descColumn.DataPropertyName = "Description";
            // MaxInputLength caps typed descriptions at 30 characters; the group description
            // column below uses the same limit.
            descColumn.MaxInputLength = 30;
            descColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_DESCRIPTION_TEXT", "Description");
            descColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            DataGridViewTextBoxColumn groupNumberColumn = new DataGridViewTextBoxColumn();
            groupNumberColumn.DataPropertyName = "GroupNumber";
            groupNumberColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_GROUPNUMBER_TEXT", "Group No.");
            groupNumberColumn.Width = 50;
            groupNumberColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DataGridViewTextBoxColumn groupNameColumn = new DataGridViewTextBoxColumn();
            groupNameColumn.DataPropertyName = "GroupName";
            groupNameColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_GROUPNAME_TEXT", "Group Name");
            groupNameColumn.Width = 50;
            groupNameColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            DataGridViewTextBoxColumn groupDescColumn = new DataGridViewTextBoxColumn();
            groupDescColumn.DataPropertyName = "GroupDescription";
            groupDescColumn.MaxInputLength = 30;
            groupDescColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_GROUPDESCRIPTION_TEXT", "Group Description");
            groupDescColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            DataGridViewTextBoxColumn commissioningColumn = new DataGridViewTextBoxColumn();
            commissioningColumn.DataPropertyName = "Commissioning";
            commissioningColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_COMMISSONING_TEXT", "Commissioning");
            commissioningColumn.Width = 50;

            // The add order fixes column indexes: 0 is the image column and 1 is the flag column.
            // DataGridView_CellFormatting tests those indexes, so reordering changes which cells
            // it colors.
            this.dataGridView.Columns.Add(imageColumn);
            this.dataGridView.Columns.Add(flagColumn);
            this.dataGridView.Columns.Add(typeColumn);
            this.dataGridView.Columns.Add(numberColumn);
            this.dataGridView.Columns.Add(descColumn);
            this.dataGridView.Columns.Add(groupNumberColumn);
            this.dataGridView.Columns.Add(groupDescColumn);

            // Binds a SortableBindingList built over the controller's ECG collection, which is
            // what lets the Automatic sort-mode columns sort. Finishing the binding raises
            // DataBindingComplete, which fills the images and row menus.
            this.dataGridView.DataSource = new SortableBindingList<ETSECG>(Dalie64Controller.Instance.ECGs);

            // Clear whatever the rebinding selected. Then reselect only the row whose bound object
            // is the same instance as the remembered item; if that item is no longer bound, no row
            // is selected.
            foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
            {
                row.Selected = false;
            }
            if (selected != null)
            {
                foreach (DataGridViewRow row in this.dataGridView.Rows)
                {
                    if (row.DataBoundItem == selected)
                    {
                        row.Selected = true;
                        break;
                    }
                }
            }
        }

        void UpdateGridView()
        {
            // Repaints the cells with current values and leaves no row selected.
            this.dataGridView.Refresh();
            foreach (DataGridViewRow row in this.dataGridView.SelectedRows)
            {
                row.Selected = false;
            }
        }
        #endregion

        /// <summary>
        /// UpdateDeviceList
        /// </summary>
        void UpdateDeviceList()
        {
            // Rebuilds the device tree in three steps: collect which device indexes the grid rows
            // target, list the devices still free, then restore the selection near the last drag
            // position and refresh the hint.
            this.treeViewDeviceECGs.Nodes.Clear();
            TreeNode root = new TreeNode(Bratazo.LocalizedText.Get("TREEVIEW_NOTASSIGNED", "Not assigned ECGs"));

            Dictionary<int, DeviceECG> assignedECGs = new Dictionary<int, DeviceECG>();

            // When two rows target the same device index, a later entry replaces the stored one
            // only while the stored GroupIndex is MAX_GROUPCOUNT or above. Once a target with a
            // group below MAX_GROUPCOUNT is stored, it stays.
            foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
            {
                if (ecg.TargetDeviceECG != null)
                {
                    if (assignedECGs.ContainsKey(ecg.TargetDeviceECG.Index))
                    {
                        if(assignedECGs[ecg.TargetDeviceECG.Index].GroupIndex>=Dalie64Controller.MAX_GROUPCOUNT)
                        {
                            assignedECGs[ecg.TargetDeviceECG.Index] = ecg.TargetDeviceECG;   
                        }
                    }
                    else
                    {
                        assignedECGs.Add(ecg.TargetDeviceECG.Index, ecg.TargetDeviceECG);
                    }
                }
            }


            // The Dummy button is enabled only while some device has GroupIndex 0xff, which is the
            // device ButtonAddDummy_Click changes.
            buttonAddDummy.Enabled = false;

            foreach (DeviceECG ecg in Dalie64Controller.Instance.DeviceECGs)
            {
                if (ecg.GroupIndex == 0xff)
                {
                    buttonAddDummy.Enabled = true;
                }
                // A device is hidden when a row targets it, or it sits in _additionalTargets, with
                // a GroupIndex below MAX_GROUPCOUNT. A device in neither map is listed only if no
                // ETSECG links it and it has GroupIndex 32 or is an emergency lamp.
                if (assignedECGs.ContainsKey(ecg.Index))
                {
                    if (assignedECGs[ecg.Index].GroupIndex < Dalie64Controller.MAX_GROUPCOUNT)
                        continue;
                }
                else if (_additionalTargets.ContainsKey(ecg.Index))
                {
                    if (_additionalTargets[ecg.Index].GroupIndex < Dalie64Controller.MAX_GROUPCOUNT)
                        continue;
                }
                else if ((ecg.ETSECG != null) || ((ecg.GroupIndex != 32) && (ecg.IsEmergencyLamp == false)))
                    continue;

                TreeNode node = new TreeNode(String.Format("{0} ({1})", ecg.Name, ecg.Type));
                node.Tag = ecg;
                node.SelectedImageIndex = node.ImageIndex = ecg.ImageIndex;
                root.Nodes.Add(node);

                // Colors reflect ecg.State only after a successful Synchronize. Before that, every
                // device node is gray.
                if (this._synced == true)
                {
                    node.ForeColor = ColorForState(ecg.State);
                }
                else
                {
                    node.ForeColor = System.Drawing.Color.Gray;
                }

                // Each node gets its own menu whose Tag is the device. The On, Off, Blink and
                // Initialize handlers read it back through Owner.Tag.
                ContextMenuStrip menu = CreateDeviceECGContextMenu();
                menu.Tag = ecg;
                node.ContextMenuStrip = menu;
            }

            // The root is only added when it has children, so GetNodeCount(true) is 0 exactly when
            // no device is listed. DataGridView_DragDrop relies on that for automatic flashing.
            if (root.Nodes.Count > 0)
            {
                this.treeViewDeviceECGs.Nodes.Add(root);
                root.Expand();
                root.Text = Bratazo.LocalizedText.Get("TREEVIEW_NOTASSIGNED", "Not assigned ECGs") + " (" + root.Nodes.Count.ToString() + ")";
            }

            // Reselects near the last dragged position. With five nodes and DraggedIndex 2,
            // dragging that device away leaves four, and node 2, the former next one, is selected.
            // If the last of five (index 4) was dragged, Count equals 4 and node 3 is chosen.
            if (root.Nodes.Count > DraggedIndex)
            {
                this.treeViewDeviceECGs.SelectedNode = root.Nodes[DraggedIndex];
            }
            else if ((root.Nodes.Count == DraggedIndex) && (root.Nodes.Count > 0))
            {
                this.treeViewDeviceECGs.SelectedNode = root.Nodes[DraggedIndex - 1];
            }

            UpdateHintLabel();
        }

        System.Drawing.Color ColorForState(DeviceECG.DeviceStates deviceState)
        {
            // Checks run in priority order, so combined flags take the first match. ErrorConverter
            // or ErrorECG give red, ErrorLamp gives orange and Lifetime gives blue; a state with
            // both ErrorLamp and Lifetime is orange. Black means none of these flags is set, and
            // DataGridView_CellFormatting keeps its default background then.
            if ((deviceState & DeviceECG.DeviceStates.ErrorConverter) == DeviceECG.DeviceStates.ErrorConverter)
            {
                return System.Drawing.Color.Red;
            }
            else if ((deviceState & DeviceECG.DeviceStates.ErrorECG) == DeviceECG.DeviceStates.ErrorECG)
            {
                return System.Drawing.Color.Red;
            }
            else if ((deviceState & DeviceECG.DeviceStates.ErrorLamp) == DeviceECG.DeviceStates.ErrorLamp)
            {
                return System.Drawing.Color.Orange;
            }
            else if ((deviceState & DeviceECG.DeviceStates.Lifetime) == DeviceECG.DeviceStates.Lifetime)
            {
                return System.Drawing.Color.Blue;
            }
            return System.Drawing.Color.Black;
        }

        /// <summary>
        /// UpdateHintLabel
        /// </summary>
        void UpdateHintLabel()
        {
            bool showHint = false;
            // The hint appears when any ECG still carries the Planned flag, and it is cleared
            // otherwise.
            foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
            {
                if (ecg.Flag == ETSECG.CommisioningFlag.Planned)
                {
                    showHint = true;
                    break;
                }
            }
            if (showHint)
            {
                this.labelHint.Text = Bratazo.LocalizedText.Get("COMMSIONING_LABELHINT", "Please do Commisioning");
            }
            else
            {
                this.labelHint.Text = null;
            }
        }

        #region Update TreeView
        void UpdateTreeView()
        {
            using (new WaitCursor())
            {
                // Expanded second-level nodes are remembered by their Tag objects. A group stays
                // expanded after the rebuild as long as the controller keeps the same Group
                // instance.
                List<Object> expandedTags = new List<Object>();
                if (this.treeViewGroups.Nodes.Count > 0)
                {
                    foreach (TreeNode node in this.treeViewGroups.Nodes[0].Nodes)
                    {
                        if (node.IsExpanded && (node.Tag != null))
                        {
                            expandedTags.Add(node.Tag);
                        }
                    }
                }
                this.treeViewGroups.Nodes.Clear();

                TreeNode root = new TreeNode(Bratazo.LocalizedText.Get("TREEVIEW_ASSIGNED", "Assigned ECGs"));
                this.treeViewGroups.Nodes.Add(root);
                // The tree as a whole and the Not Assigned node get broadcast menus.
                // UpdateTreeNode gives group nodes and Assigned ECG nodes their own switch menus.
                this.treeViewGroups.ContextMenuStrip = this.CreateBroadcastContextMenu();

                // add Unassigned
                TreeNode unassigned = new TreeNode(Bratazo.LocalizedText.Get("TREENODE_NOTASSIGNED_TITLE", "Not Assigned"));
                unassigned.Tag = NOTASSIGNED_TAG;        // hack
                unassigned.ContextMenuStrip = this.CreateBroadcastContextMenu();
                root.Nodes.Add(unassigned);

                // One node per controller group, in the controller's order, after the Not Assigned
                // node.
                foreach (Group grp in Dalie64Controller.Instance.Groups)
                {
                    TreeNode node = new TreeNode(grp.DisplayName);
                    node.Tag = grp;
                    root.Nodes.Add(node);
                }

                foreach (TreeNode node in root.Nodes)
                {
                    this.UpdateTreeNode(node);
                    if ((node.Tag != null) && (expandedTags.Contains(node.Tag)))
                    {
                        node.Expand();
                    }
                }

                root.Expand();

                // Selects the first child, which is always the Not Assigned node. This raises
                // AfterSelect, but that node's Tag is not a ControllerItem, so the handler changes
                // nothing.
                if (root.Nodes.Count > 0)
                {
                    this.treeViewGroups.SelectedNode = root.Nodes[0];
                }

            }
        }

        void UpdateTreeNode(TreeNode node)
        {
            if (node == null)
            {
                return;
            }

            // Group nodes are rebuilt from the group's ECG list, sorted by ETSECG.Index. The Not
            // Assigned node lists every controller ECG that has no group, in controller order. Any
            // other node is left unchanged.
            if (node.Tag is Group)
            {
                node.Nodes.Clear();
                node.SelectedImageIndex = node.ImageIndex = 3;     // group.gif

                ContextMenuStrip menu = this.CreateSwitchContextMenu();
                menu.Tag = node.Tag;
                node.ContextMenuStrip = menu;

                Group group = node.Tag as Group;
                // Insertion sort: each ECG goes before the first existing child with a larger
                // Index. With children at 2 and 7, an ECG with Index 5 lands at position 1,
                // between them. An equal Index goes after the existing node.
                foreach (var item in group.ECGs)
                {
                    // sortiert einfügen
                    ETSECG ecg = (ETSECG)item;
                    bool done = false;
                    TreeNode ecgNode = new TreeNode(ecg.DisplayName);
                    ecgNode.Tag = ecg;
                    for (int i = 0; i < node.Nodes.Count; i++)
                    {
                        TreeNode insertat = node.Nodes[i];
                        if (ecg.Index < (insertat.Tag as ETSECG).Index)
                        {
                            node.Nodes.Insert(i, ecgNode);
                            done = true;
                            break;
                        }
                    }

                    if (!done)
                    {
                        node.Nodes.Add(ecgNode);
                    }

                    ecgNode.SelectedImageIndex = ecgNode.ImageIndex = ecg.ImageIndex;

                    // Only ECGs flagged Assigned are drawn bold and get a switch menu tagged with
                    // the ECG. Other ECG nodes have no menu of their own.
                    if (ecg.Flag == ETSECG.CommisioningFlag.Assigned)
                    {
                        ecgNode.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Bold);
                        ContextMenuStrip itemMenu = this.CreateSwitchContextMenu();
                        itemMenu.Tag = ecg;
                        ecgNode.ContextMenuStrip = itemMenu;
                    }
                }

                // Bold marks a group that has members. A new Font object is created on every
                // refresh.
                if (node.Nodes.Count > 0)
                {
                    node.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Bold);
                }
                else
                {
                    node.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Regular);
                }
            }
            else if (node.Tag == NOTASSIGNED_TAG)
            {
                node.Nodes.Clear();

                foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
                {
                    if (ecg.Group == null)
                    {
                        TreeNode ecgNode = new TreeNode(ecg.DisplayName);
                        ecgNode.Tag = ecg;
                        node.Nodes.Add(ecgNode);

                        ecgNode.SelectedImageIndex = ecgNode.ImageIndex = ecg.ImageIndex;

                        if (ecg.Flag == ETSECG.CommisioningFlag.Assigned)
                        {
                            ecgNode.NodeFont = new Font(new FontFamily("Arial"), 8, FontStyle.Bold);
                            ContextMenuStrip itemMenu = this.CreateSwitchContextMenu();
                            itemMenu.Tag = ecg;
                            ecgNode.ContextMenuStrip = itemMenu;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Menu for device-tree nodes and grid rows: On, Off, Blink and Initialize. Each entry
        /// finds its target through the strip's Tag.
        /// </summary>
        private ContextMenuStrip CreateDeviceECGContextMenu()
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            menu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_ON", "On"), null, new EventHandler(this.ContextMenuON_Click));
            menu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_OFF", "Off"), null, new EventHandler(this.ContextMenuOFF_Click));
            menu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_BLINK", "Blink"), null, new EventHandler(this.ContextMenuBLINK_Click));
            menu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_RESET", "Initialize"), null, new EventHandler(this.ContextMenuRESET_Click));
            return menu;
        }

        /// <summary>
        /// Same as the device menu without Initialize. It is used for groups and Assigned ECGs in
        /// the group tree.
        /// </summary>
        private ContextMenuStrip CreateSwitchContextMenu()
        {
            ContextMenuStrip switchMenu = new ContextMenuStrip();
            switchMenu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_ON", "On"), null, new EventHandler(this.ContextMenuON_Click));
            switchMenu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_OFF", "Off"), null, new EventHandler(this.ContextMenuOFF_Click));
            switchMenu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAT_BLINK", "Blink"), null, new EventHandler(this.ContextMenuBLINK_Click));
            return switchMenu;
        }

        /// <summary>
        /// Broadcast entries send fixed commands that carry no item index, so this strip needs no
        /// Tag.
        /// </summary>
        private ContextMenuStrip CreateBroadcastContextMenu()
        {
            ContextMenuStrip broadcastMenu = new ContextMenuStrip();
            broadcastMenu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAST_ON", "Broadcast On"), null, new EventHandler(this.ContextBroadcastON_Click));
            broadcastMenu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAST_OFF", "Broadcast Off"), null, new EventHandler(this.ContextBroadcastOFF_Click));
            broadcastMenu.Items.Add(Bratazo.LocalizedText.Get("BUTTON_BROADCAST_BLINK", "Broadcast Blink"), null, new EventHandler(this.ContextBroadcastBLINK_Click));

            return broadcastMenu;
        }

        #endregion


        #region DeviceAction

        private void Commissioning()
        {
            // Guards against re-entry and runs the controller's commissioning. On success it
            // resynchronizes and reports; on failure it shows an error and stops.
            Trace.Enter("Commissioning");
            if (_commisioningIsRunning == true)
            {
                return;
            }
            using (new WaitCursor())
            {
                _commisioningIsRunning = true;
                try
                {
                    Dalie64Controller.Instance.Commissioning(Connection, this);
                    this._lastDownloadFailed = false;
                }
                catch (Exception exc)
                {
                    this._lastDownloadFailed = true;
                    Trace.WriteLine("Commissioning", exc);

                    // The exception message selects the error box. Any message other than
                    // "Com18Failed" gets the sync-error text; that exact message gets the
                    // unexpected-error text.
                    if (exc.Message != "Com18Failed")
                    {
                        ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                    }
                    else
                    {
                        ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_DOWNLOADSUCCESS", "Error untranslated"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_UNEXPECTEDERROR", "unexpected untranslated"), new object[0]));
                    }
                    // The failure path resets progress and clears the running flag itself before
                    // returning, because the success steps below are skipped.
                    this.ResetProgressIndicator();
                    Trace.Leave("Commissioning");
                    _commisioningIsRunning = false;
                    return;
                }

                this.ResetProgressIndicator();
                // Synchronize reloads gateway state after the download and rebuilds both trees.
                // Resetting _lastUpdateRow then removes the drop highlight from the grid.
                Synchronize();
                this._lastUpdateRow = -1;
                this.dataGridView.Invalidate();
                _commisioningIsRunning = false;
            }

            // The success box is shown after the WaitCursor block has ended.
            MessageBox.Show(Bratazo.LocalizedText.Get("MSGBOX_TEXT_DOWNLOADSUCCESS", "Download successfully done"), Bratazo.LocalizedText.Get("MSGBOX_TITLE_DOWNLOADSUCCESS", "Message"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            Trace.Leave("Commissioning");
        }

        /// <summary>
        /// synchronize the IP-Gateway
        /// </summary>
        /// <returns>true if successfull</returns>
        public Boolean Synchronize()
        {
            // Returns true only when the controller's synchronization succeeds. In that case
            // _synced is set, additional targets are cleared, and the device list and group tree
            // are rebuilt. Errors are traced and shown rather than rethrown, and the progress
            // indicator is reset either way.
            Boolean retVal = false;
            Trace.Enter("Synchronize");
            using (new WaitCursor())
            {
                try
                {
                    Dalie64Controller.Instance.Synchronize(Connection, this);
                    this._synced = true;
                    this._additionalTargets.Clear();
                    this.UpdateDeviceList();
                    this.UpdateTreeView();
                    retVal = true;
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("Synchronize", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));

                }
                this.ResetProgressIndicator();
            }
            Trace.Leave("Synchronize");

            return retVal;
        }

        void ReadStatus()
        {
            using (new WaitCursor())
            {
                try
                {
                    Application.DoEvents();
                    // Reads the status property for MAX_ECGCOUNT devices, pumping messages before
                    // and after the blocking call. A reply whose length differs from ByteCount for
                    // that property is ignored without a message.
                    var buf = Connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeEVG_Status, Dalie64Controller.MAX_ECGCOUNT);
                    Application.DoEvents();
                    if (buf.Length != DeviceConnection.ByteCount(DeviceConnection.PropertyType.PropertyTypeEVG_Status))
                    {
                        return;
                    }

                    // Each device takes four bytes, and its state is the low nibble of the second
                    // byte. Device 2 reads buf[9], and 0x35 there gives state 0x05. DeviceECGs
                    // must hold at least MAX_ECGCOUNT entries.
                    for (int i = 0; i < Dalie64Controller.MAX_ECGCOUNT; i++)
                    {
                        DeviceECG ecg = Dalie64Controller.Instance.DeviceECGs[i];
                        ecg.State = (DeviceECG.DeviceStates)(buf[i * 4 + 1] & 0x0f);
                    }
                    // Rebuilding the device list and repainting the grid shows the new state
                    // colors.
                    this.UpdateDeviceList();
                    this.UpdateGridView();
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("ReadDescription", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }
            }
        }

        /// <summary>
        /// Sends the new-installation command and polls until the reply's first byte is 0xff or
        /// five minutes pass. It then resynchronizes and clears all targets and dummies.
        /// </summary>
        void NewInstallation()
        {
            Trace.Enter("NewInstallation");
            using (new WaitCursor())
            {
                try
                {
                    // buf also serves as the first reply. Its first byte is 1, not 0xff, so the
                    // polling loop runs at least once.
                    var buf = new byte[] { 1,0 ,0};
                    SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEPROPERTIES", "Write Properties..."));
                    SetProgressValue(10);
                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                    Application.DoEvents();
                    SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READPROPERTIES", "Read Properties..."));
                    var retVal = buf;
                    DateTime startTime = DateTime.Now;
                    TimeSpan maxTime = new TimeSpan(0,5,0);
                    Int32 i=0;
                    // Each pass checks the five-minute limit first, then sleeps 10 s on the UI
                    // thread and reads the command property again. Progress shows 2*i, so about 30
                    // passes fit and the bar reaches about 58. Running out of time ends the loop
                    // without an error, and the sync still runs.
                    while ((retVal[0] != 0xff))
                    {
                        if((DateTime.Now.Subtract(startTime)>=maxTime))
                        {
                            break;
                        }
                        SetProgressValue(2*i);
                        i++;
                        //wait for repsonse
                        System.Threading.Thread.Sleep(10000);
                        Application.DoEvents();
                       
                        retVal = Connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 0x0001);
                        Application.DoEvents();
                        // Formats the reply's second byte into the found-devices progress text.
                        SetProgressText(string.Format(Bratazo.LocalizedText.Get("PROGRESS_FOUNDECG", "Found EVGs...{0}"), retVal[1].ToString()));
                        Application.DoEvents();
                    }


                    // Calls the controller directly rather than this.Synchronize, so _synced keeps
                    // its current value. Targets and dummies are then cleared, and
                    // UpdateDeviceList shows the result.
                    Dalie64Controller.Instance.Synchronize(Connection, this);
                    Dalie64Controller.Instance.ClearTargetECGs();
                    Dalie64Controller.Instance.ClearDummies();
                    this._additionalTargets.Clear();
                    this.UpdateDeviceList();
                    this.UpdateTreeView();
                    this.dataGridView.Invalidate();

                    
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("NewInstallation", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }

                this.ResetProgressIndicator();
            }
            Trace.Leave("NewInstallation");
        }

        /// <summary>
        /// Same flow as NewInstallation, with command byte 2 and a 5-second poll interval. About 60
        /// passes fit in five minutes, so progress reaches about 118, and the reply's third byte
        /// goes into the progress text.
        /// </summary>
        void PostInstallation()
        {
            Trace.Enter("PostInstallation");

            using (new WaitCursor())
            {
                try
                {
                    var buf = new byte[] { 2,0,0 };
                    SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_WRITEPROPERTIES", "Write Properties..."));
                    SetProgressValue(10);
                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                    SetProgressText(Bratazo.LocalizedText.Get("PROGRESS_READPROPERTIES", "Read Properties..."));
                    var retVal = buf;
                    DateTime startTime = DateTime.Now;
                    TimeSpan maxTime = new TimeSpan(0, 5, 0);
                    Int32 i = 0;
                    while ((retVal[0] != 0xff))
                    {
                        if ((DateTime.Now.Subtract(startTime) >= maxTime))
                        {
                            break;
                        }
                        SetProgressValue(2 * i);
                        i++;
                        //wait for repsonse
                        System.Threading.Thread.Sleep(5000);
                        Application.DoEvents();

                        retVal = Connection.ReadProperty(DeviceConnection.PropertyType.PropertyTypeCommand, 0x0001);
                        Application.DoEvents();
                        SetProgressText(string.Format(Bratazo.LocalizedText.Get("PROGRESS_FOUNDECG", "Found EVGs...{0}"), retVal[2].ToString()));
                        Application.DoEvents();
                    }
                    
                    Dalie64Controller.Instance.Synchronize(Connection, this);
                    Dalie64Controller.Instance.ClearTargetECGs();
                    Dalie64Controller.Instance.ClearDummies();
                    this._additionalTargets.Clear();
                    this.UpdateDeviceList();
                    this.UpdateTreeView();
                    this.dataGridView.Invalidate();
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("PostInstallation", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }

                this.ResetProgressIndicator();
            }
            Trace.Leave("PostInstallation");

        }

        #endregion

        #region DataGridView

        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The column 0 background marks the row that last received a dropped device; the same
            // color is written into SelectionForeColor.
            if (e.ColumnIndex == 0)
            {
                if (this._lastUpdateRow == e.RowIndex)
                {
                    e.CellStyle.SelectionForeColor = e.CellStyle.BackColor = Color.Aquamarine;
                }
                else
                {
                    e.CellStyle.SelectionForeColor = e.CellStyle.BackColor = Color.White;
                }
            }


            // Rows without a bound item get nothing beyond the column 0 color.
            if (this.dataGridView.Rows[e.RowIndex].DataBoundItem == null)
            {
                return;
            }

            ETSECG ecg = (ETSECG)this.dataGridView.Rows[e.RowIndex].DataBoundItem;
            // && binds tighter than ||, so the row turns gray when either the target or the linked
            // device has Type 0xff. That is the Type ButtonAddDummy_Click assigns.
            if ((ecg.TargetDeviceECG != null) && (ecg.TargetDeviceECG.Type == 0xff) || (ecg.DeviceECG != null) && (ecg.DeviceECG.Type == 0xff))
            {
                e.CellStyle.BackColor = Color.LightGray;
            }

            // Flag column: the background takes the linked device's state color unless
            // ColorForState returns black. The text is black after a sync and gray before one.
            if (e.ColumnIndex == 1)
            {
                if (ecg.DeviceECG != null)
                {
                    Color col = ColorForState(ecg.DeviceECG.State);
                    if (col != Color.Black)
                    {
                        e.CellStyle.SelectionBackColor = e.CellStyle.BackColor = col;
                    }

                    if (this._synced)
                    {
                        e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor = System.Drawing.Color.Black;
                    }
                    else
                    {
                        e.CellStyle.SelectionForeColor = e.CellStyle.ForeColor = System.Drawing.Color.Gray;
                    }
                }
            }
        }

        private void DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // Runs after every binding. Each row's image cell is filled from the shared image list
            // by ImageIndex, and a fresh device menu is attached whose Opening handler lets it
            // open only for Assigned rows.
            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                DataGridViewRow row = this.dataGridView.Rows[i];
                ECG ecg = row.DataBoundItem as ECG;
                row.Cells[0].Value = this.imageListTreeView.Images[ecg.ImageIndex];

                ContextMenuStrip menu = this.CreateDeviceECGContextMenu();
                menu.Opening += new CancelEventHandler(contextMenu_Opening);
                menu.Tag = ecg;
                row.ContextMenuStrip = menu;
            }
        }

        /// <summary>
        /// After an edit, both the grid and the group tree are refreshed, so the tree shows the
        /// edited values.
        /// </summary>
        private void DataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            this.dataGridView.Invalidate();
            this.UpdateTreeView();
        }

        #endregion

        #region DragDrop TreeviewDeviceECGs (offline ECGs)
        private void TreeViewDeviceECGs_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Dragging from the device tree carries the DeviceECG object itself. DraggedIndex
            // records the node's position for reselection after the drop.
            TreeNode node = (TreeNode)e.Item;
            if ((node != null) && (node.Tag is DeviceECG))
            {
                this.DraggedIndex = node.Index;
                treeViewGroups.DoDragDrop(node.Tag as DeviceECG, DragDropEffects.Move);
            }
        }

        private void DataGridView_DragOver(object sender, DragEventArgs e)
        {
            // A drop is allowed on a row only if the row is not flagged Assigned, and either the
            // device has Type 0xff or its emergency-lamp flag matches the row's. Outside a row the
            // effect is None.
            if (e.Data.GetDataPresent(typeof(DeviceECG)))
            {
                // Screen coordinates from the drag event are converted to grid client coordinates
                // before the hit test.
                Point point = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
                DataGridView.HitTestInfo info = this.dataGridView.HitTest(point.X, point.Y);
                if ((info != null) && (info.RowIndex >= 0) && (info.RowIndex < this.dataGridView.Rows.Count))
                {
                    DataGridViewRow row = this.dataGridView.Rows[info.RowIndex];
                    DeviceECG deviceECG = e.Data.GetData(typeof(DeviceECG)) as DeviceECG;

                    ETSECG ecg = this.dataGridView.Rows[info.RowIndex].DataBoundItem as ETSECG;
                    if (ecg.Flag == ETSECG.CommisioningFlag.Assigned)
                    {
                        e.Effect = DragDropEffects.None;

                    }
                    else if (row != null)
                    {
                        if ((deviceECG.Type == 0xff) || (deviceECG.IsEmergencyLamp == ecg.IsEmergencyLamp))
                        {
                            e.Effect = DragDropEffects.Move;
                        }
                        else
                        {
                            e.Effect = DragDropEffects.None;
                        }
                    }
                    else
                    {
                        e.Effect = DragDropEffects.None;
                    }
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        private void DataGridView_DragLeave(object sender, EventArgs e)
        {
            Trace.WriteLine("DataGridView_DragLeave");
        }

        private void DataGridView_DragEnter(object sender, DragEventArgs e)
        {
            // Entry accepts any DeviceECG payload; DataGridView_DragOver then narrows it row by
            // row.
            if (e.Data.GetDataPresent(typeof(DeviceECG)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void DataGridView_DragDrop(object sender, DragEventArgs e)
        {
            Trace.WriteLine("DataGridView_DragDrop");
            // The drop assigns a new DeviceECG built from the dragged one as the row's target,
            // gives it the row's GroupIndex, and highlights the row.
            if (e.Data.GetDataPresent(typeof(DeviceECG)))
            {
                Point point = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
                DataGridView.HitTestInfo info = this.dataGridView.HitTest(point.X, point.Y);
                if ((info != null) && (info.RowIndex >= 0) && (info.RowIndex < this.dataGridView.Rows.Count))
                {
                    DeviceECG deviceECG = e.Data.GetData(typeof(DeviceECG)) as DeviceECG;
                    ETSECG ecg = this.dataGridView.Rows[info.RowIndex].DataBoundItem as ETSECG;
                    // If the row was already matched to a device marked 32, that device is kept in
                    // _additionalTargets so it stays visible in the unassigned list after the row
                    // takes a new target.
                    if ((ecg.TargetDeviceECG != null) && (ecg.TargetDeviceECG.GroupIndex == 32) && !_additionalTargets.ContainsKey(ecg.TargetDeviceECG.Index))
                    {
                        _additionalTargets.Add(ecg.TargetDeviceECG.Index, ecg.TargetDeviceECG);
                    }
                    ecg.TargetDeviceECG = new DeviceECG(deviceECG);
                    ecg.TargetDeviceECG.GroupIndex = ecg.GroupIndex;
                    // Rebuilding the list removes the now-targeted device and, through
                    // DraggedIndex, selects the next one. With automatic flash on, that selection
                    // raises AfterSelect and blinks the next device.
                    this.UpdateDeviceList();
                    this._lastUpdateRow = info.RowIndex;

                    // auto blink einschalten wenn keine devices mehr unzugeordnet sind.
                    if ((this.treeViewDeviceECGs.GetNodeCount(true) == 0) && checkBoxAutoFlash.Checked)
                    {
                        // Type 3 goes to the device just dropped when no device is listed any more
                        // and automatic flash is on. Unchecking automatic flash sends the same
                        // type.
                        SwitchECG(deviceECG, 3); 
                    }
                    this.dataGridView.Invalidate();
                }
            }
        }

        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // A left drag over a grid with no current row drags nothing.
            if (e.Button == MouseButtons.Left && this.dataGridView.CurrentRow != null)
            {
                // With no modifier key, the current row's ETSECG is dragged, and both trees accept
                // it. With Ctrl, the current row is added to the selection and the whole
                // selected-row collection is dragged, which only the group tree accepts.
                if (ModifierKeys == Keys.None)
                {
                    Trace.WriteLine(this.dataGridView.CurrentRow.Index.ToString());
                    if (this.dataGridView.CurrentRow.Index < 0)
                    {
                        return;
                    }

                    ETSECG ecg = this.dataGridView.CurrentRow.DataBoundItem as ETSECG;
                    this.dataGridView.DoDragDrop(ecg, DragDropEffects.Move);
                }
                else if ((ModifierKeys & Keys.Control) != 0)
                {
                    this.dataGridView.CurrentRow.Selected = true;
                    this.dataGridView.DoDragDrop(this.dataGridView.SelectedRows, DragDropEffects.Move);
                }
            }
        }
        #endregion

        #region Drag and drop TreeViewGroups
        private void TreeViewGroups_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode node = (TreeNode)e.Item;
            // Only ECG nodes can be dragged from the group tree. Group nodes and the Not Assigned
            // node start no drag.
            if ((node != null) && (node.Tag is ETSECG))
            {
                this.treeViewGroups.DoDragDrop(node.Tag as ETSECG, DragDropEffects.Move);
            }
        }

        private void TreeViewGroups_DragOver(object sender, DragEventArgs e)
        {
            // Hover feedback: an ECG node stands for its parent, and a group or the Not Assigned
            // node is selected and expanded as the target. The root, with a null Tag, gets None;
            // empty space leaves the effect unchanged.
            if (e.Data.GetDataPresent(typeof(ETSECG)) || e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
            {
                Point point = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
                TreeNode destinationNode = ((TreeView)sender).GetNodeAt(point);
                if (destinationNode == null)
                {
                    return;
                }

                destinationNode.EnsureVisible();

                if (destinationNode.Tag is ETSECG)
                {
                    destinationNode = destinationNode.Parent;
                }
                if (destinationNode.Tag is Group || destinationNode.Tag == NOTASSIGNED_TAG)
                {
                    this.treeViewGroups.Select();
                    this.treeViewGroups.SelectedNode = destinationNode;
                    destinationNode.Expand();
                    e.Effect = DragDropEffects.Move;
                }
                else
                {
                    e.Effect = DragDropEffects.None;
                }
            }
        }

        private void TreeViewGroups_DragEnter(object sender, DragEventArgs e)
        {
            Trace.WriteLine("TreeViewGroups_DragEnter");

            // Starts at None and allows Move only for a single ETSECG or a collection of grid
            // rows.
            e.Effect = DragDropEffects.None;

            if (e.Data.GetDataPresent(typeof(ETSECG)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
            {
                e.Effect = DragDropEffects.Move;
            }
        }

        private void TreeViewGroups_DragLeave(object sender, EventArgs e)
        {
            Trace.WriteLine("TreeViewGroups_DragLeave");
        }

        /// <summary>
        /// Applies one ECG drop onto a group or the Not Assigned node. A row with a device but no
        /// target first gets a new DeviceECG built from that device, so the group change is
        /// recorded on the target.
        /// </summary>
        private void HandleTreeDragDrop(TreeNode destinationNode, ETSECG ecg)
        {
            Group group = destinationNode.Tag as Group;

            if ((ecg.TargetDeviceECG == null) && (ecg.DeviceECG != null))
            {
                ecg.TargetDeviceECG = new DeviceECG(ecg.DeviceECG);
            }

            // A Group destination adds the ECG and stamps the group's Index on the target. The Not
            // Assigned node removes the ECG from its current group and sets GROUP_UNASSIGNED.
            // Dropping an ungrouped ECG on Not Assigned changes no group.
            if (group != null)
            {
                // Gruppe zuordnen
                group.AddECG(ecg);
                if (ecg.TargetDeviceECG != null)
                {
                    ecg.TargetDeviceECG.GroupIndex = group.Index;
                }
            }
            else if (ecg.Group != null)
            {
                // Gruppe entfernen
                ecg.Group.RemoveECG(ecg);
                if (ecg.TargetDeviceECG != null)
                {
                    ecg.TargetDeviceECG.GroupIndex = Group.GROUP_UNASSIGNED;
                }
            }

            if (ecg.DeviceECG == ecg.TargetDeviceECG)
            {
                ecg.TargetDeviceECG = null;
            }
            // Finds the ECG's node in the tree as it was before the drop and refreshes that node's
            // parent, which is the source group. The caller refreshes the destination.
            TreeNode node = this.GetTreeNodeForTag(this.treeViewGroups.Nodes[0], ecg);

            if (node != null)
            {
                this.UpdateTreeNode(node.Parent);
            }
        }
        private void TreeViewGroups_DragDrop(object sender, DragEventArgs e)
        {
            Trace.WriteLine("TreeViewGroups_DragDrop");
            Point point = ((TreeView)sender).PointToClient(new Point(e.X, e.Y));
            // The drop position is hit-tested again; a drop on empty space does nothing.
            TreeNode node = ((TreeView)sender).GetNodeAt(point);
            if (node == null)
            {
                return;
            }
            if (node.TreeView != null)
            {
                // der ziel-knoten kann child (ECG) sein!
                // dann wird dessen parent verwendet
                if (node.Tag is ETSECG)
                {
                    node = node.Parent;
                }

                // ein ECG wurde gezogen
                if (e.Data.GetDataPresent(typeof(ETSECG)))
                {
                    ETSECG ecg = e.Data.GetData(typeof(ETSECG)) as ETSECG;

                    this.HandleTreeDragDrop(node, ecg);
                }

                // mehrere ECGs wurden gezogen
                else if (e.Data.GetDataPresent(typeof(DataGridViewSelectedRowCollection)))
                {
                    DataGridViewSelectedRowCollection rows = e.Data.GetData(typeof(DataGridViewSelectedRowCollection)) as DataGridViewSelectedRowCollection;

                    // Each selected row is applied separately, so a multi-row drop refreshes the
                    // source parent once per row.
                    foreach (DataGridViewRow row in rows)
                    {
                        ETSECG ecg = row.DataBoundItem as ETSECG;
                        this.HandleTreeDragDrop(node, ecg);
                    }
                }
                else
                {
                    return;
                }

                // The destination is refreshed last, so it shows every ECG just added; the grid
                // then repaints its group columns.
                this.UpdateTreeNode(node);
                node.Expand();
                node.EnsureVisible();
                this.dataGridView.Invalidate();
            }
        }
    
        /// <summary>
        /// Depth-first search by reference equality of Tag. It returns the first match, or null if
        /// none is found.
        /// </summary>
        private TreeNode GetTreeNodeForTag(TreeNode node, object tag)
        {
            if (node == null)
            {
                return null;
            }
            if (node.Tag == tag)
            {
                return node;
            }

            foreach (TreeNode childNode in node.Nodes)
            {
                TreeNode wanted = this.GetTreeNodeForTag(childNode, tag);
                if (wanted != null)
                {
                    return wanted;
                }
            }
            return null;
        }
        #endregion

        #region DragDrop TreeviewEVG
        private void TreeViewDeviceECGs_DragDrop(object sender, DragEventArgs e)
        {
            Trace.WriteLine("TreeViewDeviceECGs_DragDrop");
            // Dropping an ECG here unassigns it. A target already at GroupIndex 32 is removed, any
            // other target is moved to 32, and an ECG with only a device gets a new DeviceECG
            // built from that device, at 32, as its target. UpdateDeviceList then decides whether
            // that device is listed.
            if (e.Data.GetDataPresent(typeof(ETSECG)))
            {
                ETSECG ecg = e.Data.GetData(typeof(ETSECG)) as ETSECG;
                if (ecg != null)
                {
                    if (ecg.TargetDeviceECG != null)
                    {
                        if (ecg.TargetDeviceECG.GroupIndex == 32)
                        {
                            ecg.TargetDeviceECG = null;
                        }
                        else
                        {
                            ecg.TargetDeviceECG.GroupIndex = 32;
                        }
                    }
                    else if (ecg.DeviceECG != null)
                    {
                        DeviceECG deviceECG = new DeviceECG(ecg.DeviceECG);
                        deviceECG.GroupIndex = 32;
                        ecg.TargetDeviceECG = deviceECG;
                    }
                    this.UpdateDeviceList();
                    this.dataGridView.Invalidate();
                }
            }
        }

        private void TreeViewDeviceECGs_DragEnter(object sender, DragEventArgs e)
        {
            // Allows the drop only for an ECG that has a device or a target.
            if (e.Data.GetDataPresent(typeof(ETSECG)))
            {
                ETSECG ecg = e.Data.GetData(typeof(ETSECG)) as ETSECG;
                if (ecg != null)
                {
                    if ((ecg.DeviceECG != null) || (ecg.TargetDeviceECG != null))
                    {
                        e.Effect = DragDropEffects.Move;
                        return;
                    }
                }
                e.Effect = DragDropEffects.None;
            }
        }
        # endregion

        # region Selection Handling
        private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            // The first selected cell's row decides. SelectedItem follows the grid selection, and
            // the switch target becomes that row's linked DeviceECG, which may be null.
            if (this.dataGridView.SelectedCells.Count > 0)
            {
                ETSECG ecg = this.dataGridView.Rows[this.dataGridView.SelectedCells[0].RowIndex].DataBoundItem as ETSECG;
                SelectedItem = ecg;
                this._selectedItemToSwitch = ecg.DeviceECG;
            }
        }

        #endregion

        #region actions
        /// <summary>
        /// Builds a three-byte command and writes it to the Command property. Byte 1 is the item
        /// Index cast to byte, so only its low 8 bits are kept. Byte 0 starts at 0x0b, or 0x08 for
        /// a Group.
        /// </summary>
        void SwitchECG(ControllerItem item, Int32 type)
        {
            if (item == null)
            {
                return;
            }

            using (new WaitCursor())
            {
                try
                {
                    var buf = new byte[] { 0x0b, (byte)item.Index, 0 };
                    if (item is Group)
                    {
                        buf[0] = 0x08;
                    }

                    // Type 0 (Off menu) sets byte 2 to 0, and type 1 (On) sets it to 255. Type 2
                    // (Blink) switches byte 0 to 0x04 and ORs 0x40 into an ECG's index. Type 3
                    // uses 0x04 and sets byte 1 to 0x80 for an ECG. An ECG with Index 5 blinking
                    // sends {0x04, 0x45, 0}; any other type sends the type-0 bytes.
                    switch (type)
                    {
                        case 0:
                            buf[2] = 0;
                            break;
                        case 1:
                            buf[2] = 255;
                            break;
                        case 2: // blink
                            buf[0] = 0x04;
                            if (item is ECG)
                            {
                                buf[1] |= 0x40;
                            }
                            break;
                        case 3:
                            buf[0] = 0x04;
                            if (item is ECG)
                            {
                                buf[1] = 0x80;
                            }
                            break;

                    }

                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("SwitchECG", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }
            }
        }


        void ResetECG(ControllerItem item)
        {
            // Asks for confirmation first; answering No sends nothing.
            if (MessageBox.Show(Bratazo.LocalizedText.Get("MSGBOX_TEXT_INITIALIZEECG", "Do you really want to initialize this ECG?\nAfter initialization the ECG can only be found via a new postinstalation!"), Bratazo.LocalizedText.Get("MSGBOX_TITLE_INITIALIZEECG", "Initialize ECG"), MessageBoxButtons.YesNo) == DialogResult.No)
            {
                return;
            }
            using (new WaitCursor())
            {
                try
                {
                    // Check firmware support for reset
                    Firmware firmware = Dalie64Controller.Instance.GetFirmware(Connection);
                    if (!firmware.HasResetECG)
                    {
                        ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_INITIALIZEECG", "Initialize ECG"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_NOTSUPPORTED_INITIALIZEECG", "Gateway firmware does not support this feature."), new object[0]));
                        return;
                    }

                    var buf = new byte[] { 0x1C, (byte)item.Index, 0 };

                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                    System.Threading.Thread.Sleep(3000);
                    Synchronize();
                    UpdateGridView();
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("ResetECG", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }
            }
        }
        #endregion

        #region TreeView
        private void TreeViewDeviceECGs_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Any selected device node becomes the switch target. With automatic flash checked it
            // blinks at once; the root has no ControllerItem tag and is skipped.
            ControllerItem controllerItem = e.Node.Tag as ControllerItem;
            this._selectedItemToSwitch = controllerItem;
            if (checkBoxAutoFlash.Checked && controllerItem != null)
            {
                SwitchECG(controllerItem, 2);
            }
        }

        #endregion

        #region ToolStrip
        
        void ImportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Trace.Enter("ImportParameter");

            // Import proceeds only when a file was chosen and LoadImportFile returns a document.
            // The controller is then reinitialized from the document's root element.
            using (OpenFileDialog fileDialog = new OpenFileDialog())
            {
                fileDialog.Title = Bratazo.LocalizedText.Get("DIALOG_IMPORT_TITLE", "Import");
                fileDialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                fileDialog.InitialDirectory = Configuration.Instance.DataPath;
                fileDialog.FilterIndex = 1;
                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (fileDialog.FileName != null)
                    {
                        using (new WaitCursor())
                        {
                            XmlDocument doc = LoadImportFile(fileDialog.FileName, "ImportParameter");
                            if (doc == null)
                            {
                                Trace.Leave("ImportParameter");
                                return;
                            }
                            Dalie64Controller.Instance.Initialize(doc.DocumentElement);
                        }
                    }
                }
            }

            Trace.Leave("ImportParameter");
        }



        void ExportToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Trace.Enter("ExoprtParameter");

            using (SaveFileDialog fileDialog = new SaveFileDialog())
            {
                fileDialog.Title = Bratazo.LocalizedText.Get("DIALOG_EXPORT_TITLE", "Export"); 
                fileDialog.Filter = "xml files (*.xml)|*.xml|All files (*.*)|*.*";
                fileDialog.InitialDirectory = Configuration.Instance.DataPath;
                fileDialog.FilterIndex = 1;

                if (fileDialog.ShowDialog() == DialogResult.OK)
                {
                    if (fileDialog.FileName != null)
                    {
                        // Export writes the controller's serialized document to the chosen path.
                        XmlDocument doc = Dalie64Controller.Instance.Serialize();
                        doc.Save(fileDialog.FileName);
                    }
                }
            }
        }

        void ToolStripButtonSync_Click(object sender, EventArgs e)
        {
            if (this.Synchronize())
            {
                this.ReadStatus();
            }
        }

        void SyncToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ReadStatus runs only after Synchronize has succeeded, because its failure already
            // showed an error.
            if (this.Synchronize())
            {
                this.ReadStatus();
            }
        }

        private void ToolStripButtonReScan_Click(object sender, EventArgs e)
        {
        }

        void CommsioningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Bratazo.LocalizedText.Get("MSGBOX_TEXT_NEWINSTALLATION", "Do you really want to start a New Installation?"), Bratazo.LocalizedText.Get("MSGBOX_TITLE_NEWINSTALLATION", "New Installation"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                // Invoke runs NewInstallation on this control's thread and waits for it to finish.
                this.Invoke(new MainDialog.InvokeDelegate(this.NewInstallation));
            }
        }

        void PostCommsioningToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show(Bratazo.LocalizedText.Get("MSGBOX_TEXT_POSTINSTALLATION", "Do you really want to start a Post Installation?"), Bratazo.LocalizedText.Get("MSGBOX_TITLE_POSTINSTALLATION", "Post Installation"), MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
               // Post Installation runs directly after confirmation.
               PostInstallation();
            }
        }

        void DownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            this.Commissioning();
        }
        #endregion

        #region Buttons
        private void TreeViewGroups_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selecting a group or ECG node makes it both the view's SelectedItem and the switch
            // target. The root and Not Assigned nodes leave both unchanged.
            if ((e.Node != null) && (e.Node.Tag is ControllerItem))
            {
                this._selectedItemToSwitch = this.SelectedItem = e.Node.Tag as ControllerItem;
            }
        }

        private void ButtonDownload_Click(object sender, EventArgs e)
        {
            Commissioning();
        }

        private void ButtonSync_Click(object sender, EventArgs e)
        {
            if (Synchronize())
            {
                ReadStatus();
            }
        }


        private void ButtonReadStatus_Click(object sender, EventArgs e)
        {
            ReadStatus();
        }
        #endregion ButtonClick


        #region ContextMenu

        void ContextMenuOFF_Click(object sender, EventArgs e)
        {
            // The clicked item's owning strip carries the target in Tag, set when the menu was
            // created for a node or row.
            ControllerItem item = (sender as ToolStripMenuItem).Owner.Tag as ControllerItem;
            if (item != null)
            {
                SwitchECG(item, 0); // off
            }
        }

        void ContextMenuON_Click(object sender, EventArgs e)
        {
            ControllerItem item = (sender as ToolStripMenuItem).Owner.Tag as ControllerItem;
            if (item != null)
            {
                SwitchECG(item, 1); // on
            }
        }

        void ContextMenuBLINK_Click(object sender, EventArgs e)
        {
            ControllerItem item = (sender as ToolStripMenuItem).Owner.Tag as ControllerItem;
            if (item != null)
            {
                SwitchECG(item, 2); // blink
            }
        }

        void ContextMenuRESET_Click(object sender, EventArgs e)
        {
            ControllerItem item = (sender as ToolStripMenuItem).Owner.Tag as ControllerItem;
            if (item != null)
            {
                ResetECG(item); // reset
            }
        }

        void ContextBroadcastOFF_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    // Broadcast Off sends the fixed bytes {0x0a, 0x00, 0}. Broadcast On differs
                    // only in byte 1 (0xff), and Broadcast Blink sends {0x04, 0xff, 0}.
                    var buf = new byte[] { 0x0a, 0x00, 0 };
                    Application.DoEvents();
                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("ReadDescription", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }
                this.ResetProgressIndicator();
            }

        }

        void ContextBroadcastON_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    var buf = new byte[] { 0x0a, 0xff, 0 };
                    Application.DoEvents();
                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("ReadDescription", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }
                this.ResetProgressIndicator();
            }
        }

        void ContextBroadcastBLINK_Click(object sender, EventArgs e)
        {
            using (new WaitCursor())
            {
                try
                {
                    var buf = new byte[] { 0x04, 0xff, 0 };
                    Application.DoEvents();
                    Connection.WriteProperty(DeviceConnection.PropertyType.PropertyTypeCommand, buf, 1);
                }
                catch (Exception exc)
                {
                    Trace.WriteLine("ReadDescription", exc);

                    ShowMessageBox(Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address"), new object[0]));
                }
                this.ResetProgressIndicator();
            }
        }

        #endregion

        private void ButtonAddDummy_Click(object sender, EventArgs e)
        {
            // Changes the first device with GroupIndex 0xff to GroupIndex 32 and Type 0xff. This
            // lists it in the device tree and lets it be dropped on any row not flagged Assigned.
            // Nothing changes if no such device exists.
            foreach (DeviceECG d in Dalie64Controller.Instance.DeviceECGs)
            {
                if (d.GroupIndex == 0xff)
                {
                    d.GroupIndex = 32;
                    d.Type = 0xff;
                    break;
                }
            }

            UpdateDeviceList();
        }

        private void Dalie64Controller_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an existing connection is dropped; the next Connection access builds a new one
            // with the changed settings.
            if (this._connection != null)
            {
                if ((e.PropertyName == "IP") ||(e.PropertyName == "Port") ||(e.PropertyName == "IPEnabled"))
                {
                    this._connection.Dispose();
                    this._connection = null;
                }
            }
        }

        private void treeViewDeviceECGs_MouseDown(object sender, MouseEventArgs e)
        {
            // Right-click selects the node under the cursor, so the context menu acts on the
            // visible selection.
            if (e.Button == MouseButtons.Right)
            {
                TreeNode node = this.treeViewDeviceECGs.GetNodeAt(e.X, e.Y);
                if (node != null)
                {
                    this.treeViewDeviceECGs.SelectedNode = node;
                }
            }
        }

        private void dataGridView_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Right-click adds the row under the cursor to the selection before its row menu
                // opens.
                DataGridView.HitTestInfo info = this.dataGridView.HitTest(e.X, e.Y);
                if ((info != null) && (info.RowIndex >= 0) && (info.RowIndex < this.dataGridView.Rows.Count))
                {
                    this.dataGridView.Rows[info.RowIndex].Selected = true;
                }
            }
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {

            ContextMenuStrip strip = (ContextMenuStrip)sender;
            ETSECG ecg = (ETSECG)strip.Tag;
            // Cancels the row menu unless the row's ECG is flagged Assigned. The strip's Tag was
            // set in DataGridView_DataBindingComplete.
            e.Cancel = !(ecg.Flag == ETSECG.CommisioningFlag.Assigned);
        }

        private void dataGridView_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
        }

        private void checkBoxAutoFlash_CheckedChanged(object sender, EventArgs e)
        {
            // Checking the box sends blink (type 2) to the selected device node, and unchecking
            // sends type 3. With no selection, or with the root selected, nothing is sent.
            if (this.treeViewDeviceECGs.SelectedNode == null)
            {
                return;
            }

            ControllerItem controllerItem = this.treeViewDeviceECGs.SelectedNode.Tag as ControllerItem;
            if (checkBoxAutoFlash.Checked && controllerItem != null)
            {
                SwitchECG(controllerItem, 2);
            }


            if (!this.checkBoxAutoFlash.Checked && (controllerItem != null))
            {
                SwitchECG(controllerItem, 3);
            }
        }

        private void DataGridView_EditingControlKeyDown(object sender, KeyEventArgs e)
        {

            // Ctrl+C copies the editing control's text and records the current column. Ctrl+V is
            // only handled after such a copy.
            if (e.Control && e.KeyCode == Keys.C)
            {
                Control ctl = sender as Control;
                Clipboard.SetText(ctl.Text, TextDataFormat.Text);
                e.SuppressKeyPress = true;
                e.Handled = true;
                SelectedFieldIndex = this.dataGridView.CurrentCell.ColumnIndex;
            }
            else if (SelectedFieldIndex >= 0 && e.Control && e.KeyCode == Keys.V)
            {
                string clipboardText = Clipboard.GetText();
                Control ctl = sender as Control;
                ctl.Text = string.Empty;
                if (clipboardText != null && clipboardText.Length > 0)
                {
                    // The field is chosen by the index of the column copied from. With index 4,
                    // "p\tq\tr\ts\tt" pastes "t", while "a\tb\tc" has too few fields and pastes
                    // "a". An empty clipboard leaves the cell empty, because the text was cleared
                    // first.
                    string[] fields = clipboardText.Split(new char[] { '\t' });
                    if (fields.Length > SelectedFieldIndex)
                    {
                        ctl.Text = fields[SelectedFieldIndex];
                    }
                    else
                    {
                        ctl.Text = fields[0];
                    }
                }
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
        }

        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Grid data errors are cancelled here and not reported to the user.
            e.Cancel = true;
        }

        private void treeViewGroups_DoubleClick(object sender, EventArgs e)
        {
            if (this.treeViewGroups.SelectedNode == null)
            {
                return;
            }

            // Double-click edits the description of the selected group or ECG through an input
            // box. The tree is rebuilt only when OK is pressed.
            ControllerItem item = this.treeViewGroups.SelectedNode.Tag as ControllerItem;
            if (item == null)
            {
                return;
            }
            string windowText = Bratazo.LocalizedText.Get("WIN_CHANGEDES_TITLE", "Modification");
            string labelText = Bratazo.LocalizedText.Get("WIN_CHANGEDES_TEXT", "Change the description: ") + item.Description.ToString();

            string newText = item.Description;

            if (InputBox.Show(windowText, labelText, ref newText) != DialogResult.OK)
            {
                return;
            }

            item.Description = newText;
            UpdateTreeView();
        }
    }
}
#pragma warning restore 1591
