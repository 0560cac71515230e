/*
 * Edits the DALI scenes held by Dalie64Controller.Instance. The left tree picks a scene. The grid
 * shows that scene's items with a value chosen from a combo column. The right tree offers the
 * groups and ungrouped ECGs not yet in the scene. Dragging from the right tree onto the grid adds
 * a SceneItem, and dragging a grid row back onto the right tree removes it. Changes to the values
 * or the dim time set IsDirty, which enables Download. Download writes every scene through an IP
 * connection, and leaving the view with pending changes serializes the controller. _ignoreEvent
 * keeps handlers from treating programmatic control updates as user edits.
 */
namespace BRATAZO.Dalie64PlugIn.Scenes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Xml.Serialization;

    /// <summary>
    /// User control with a split layout: the scene tree sits in the left panel, and the grid,
    /// candidate tree, description, dim time and Download sit in the right panel.
    /// </summary>
    public class ScenesView : ContentView
    {
        /// <summary>
        /// Owns the context menu strip and is disposed in Dispose when disposing is true.
        /// </summary>
        private IContainer components;   // required by designer
        private System.Windows.Forms.DataGridView dataGridView;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeViewScenes;
        private System.Windows.Forms.TreeView treeViewItems;
        private System.Windows.Forms.Button buttonDownload;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.Label labelDimmTime;
        private System.Windows.Forms.ComboBox comboBoxDimmTime;
        private System.Windows.Forms.ContextMenuStrip sceneContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem assignColorToolStripMenuItem;
        /// <summary>
        /// Scene whose items the grid and candidate tree reflect; always assign it through
        /// SelectedScene so the controls are refreshed.
        /// </summary>
        private Scene _selectedScene;
        /// <summary>
        /// Pending-change flag, mirrored by the IsDirty setter into the Download button and the
        /// selected scene.
        /// </summary>
        private bool _isDirty;
        /// <summary>
        /// True while code fills controls itself, so that AfterSelect and the dim-time handler
        /// ignore the resulting events.
        /// </summary>
        private bool _ignoreEvent;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The drag-and-drop handlers are not wired here but in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewScenes = new System.Windows.Forms.TreeView();
            this.labelDimmTime = new System.Windows.Forms.Label();
            this.comboBoxDimmTime = new System.Windows.Forms.ComboBox();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.treeViewItems = new System.Windows.Forms.TreeView();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.sceneContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.assignColorToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.sceneContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.treeViewScenes);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.labelDimmTime);
            this.splitContainer1.Panel2.Controls.Add(this.comboBoxDimmTime);
            this.splitContainer1.Panel2.Controls.Add(this.textBoxDescription);
            this.splitContainer1.Panel2.Controls.Add(this.labelDescription);
            this.splitContainer1.Panel2.Controls.Add(this.buttonDownload);
            this.splitContainer1.Panel2.Controls.Add(this.treeViewItems);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView);
            this.splitContainer1.Size = new System.Drawing.Size(1004, 460);
            this.splitContainer1.SplitterDistance = 167;
            this.splitContainer1.TabIndex = 1;
            // 
            // treeViewScenes
            // 
            this.treeViewScenes.AllowDrop = true;
            this.treeViewScenes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewScenes.HideSelection = false;
            this.treeViewScenes.Location = new System.Drawing.Point(4, 2);
            this.treeViewScenes.Name = "treeViewScenes";
            this.treeViewScenes.Size = new System.Drawing.Size(163, 456);
            this.treeViewScenes.TabIndex = 3;
            this.treeViewScenes.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewScenes_AfterSelect);
            // 
            // labelDimmTime
            // 
            this.labelDimmTime.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDimmTime.Location = new System.Drawing.Point(4, 388);
            this.labelDimmTime.Name = "labelDimmTime";
            this.labelDimmTime.Size = new System.Drawing.Size(119, 20);
            this.labelDimmTime.TabIndex = 10;
            this.labelDimmTime.Text = "Dimm Time";
            this.labelDimmTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // comboBoxDimmTime
            // 
            this.comboBoxDimmTime.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDimmTime.FormattingEnabled = true;
            this.comboBoxDimmTime.Location = new System.Drawing.Point(129, 389);
            this.comboBoxDimmTime.Name = "comboBoxDimmTime";
            this.comboBoxDimmTime.Size = new System.Drawing.Size(262, 21);
            this.comboBoxDimmTime.TabIndex = 9;
            this.comboBoxDimmTime.SelectedIndexChanged += new System.EventHandler(this.ComboBoxDimmTime_SelectedIndexChanged);
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.AcceptsReturn = true;
            this.textBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDescription.Location = new System.Drawing.Point(129, 360);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(460, 20);
            this.textBoxDescription.TabIndex = 8;
            this.textBoxDescription.TextChanged += new System.EventHandler(this.TextBoxDescription_TextChanged);
            // 
            // labelDescription
            // 
            this.labelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDescription.Location = new System.Drawing.Point(4, 360);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(119, 20);
            this.labelDescription.TabIndex = 7;
            this.labelDescription.Text = "Description:";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDownload
            // 
            this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDownload.Location = new System.Drawing.Point(684, 422);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(132, 24);
            this.buttonDownload.TabIndex = 3;
            this.buttonDownload.Text = "Download";
            this.buttonDownload.UseVisualStyleBackColor = true;
            this.buttonDownload.Click += new System.EventHandler(this.ButtonDownload_Click);
            // 
            // treeViewItems
            // 
            this.treeViewItems.AllowDrop = true;
            this.treeViewItems.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewItems.Location = new System.Drawing.Point(595, 2);
            this.treeViewItems.Name = "treeViewItems";
            this.treeViewItems.Size = new System.Drawing.Size(234, 350);
            this.treeViewItems.TabIndex = 2;
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ContextMenuStrip = this.sceneContextMenuStrip;
            this.dataGridView.Location = new System.Drawing.Point(2, 2);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(587, 350);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(this.dataGridView_CurrentCellDirtyStateChanged);
            // 
            // sceneContextMenuStrip
            // 
            this.sceneContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.assignColorToolStripMenuItem});
            this.sceneContextMenuStrip.Name = "sceneContextMenuStrip";
            this.sceneContextMenuStrip.Size = new System.Drawing.Size(153, 48);
            this.sceneContextMenuStrip.Opening += new System.ComponentModel.CancelEventHandler(this.sceneContextMenuStrip_Opening);
            // 
            // assignColorToolStripMenuItem
            // 
            this.assignColorToolStripMenuItem.Name = "assignColorToolStripMenuItem";
            this.assignColorToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.assignColorToolStripMenuItem.Text = "Assign Colour";
            this.assignColorToolStripMenuItem.Click += new System.EventHandler(this.assignColorToolStripMenuItem_Click);
            // 
            // ScenesView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(1004, 460);
            this.Name = "ScenesView";
            this.Size = new System.Drawing.Size(1004, 460);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.sceneContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// The flag stays raised through setup, so a scene node selected during
        /// InitializeScenesTreeView does not reach SelectedScene from AfterSelect.
        /// </summary>
        public ScenesView()
        {
            _ignoreEvent = true;

            this.InitializeComponent();
            this.InitializeScenesTreeView();
            // With no scene selected yet, this only clears the candidate tree.
            this.UpdateItemsTreeView();
            this.InitializeGridView();

            // Tree-to-grid drags carry a Group or ETSECG, and grid-to-tree drags carry a
            // SceneItem. Each target's DragEnter accepts only the other side's type.
            treeViewItems.ItemDrag += new ItemDragEventHandler(this.TreeViewItems_ItemDrag);
            treeViewItems.DragEnter += new DragEventHandler(this.TreeViewItems_DragEnter);
            treeViewItems.DragDrop += new DragEventHandler(this.TreeViewItems_DragDrop);
            dataGridView.MouseMove += new MouseEventHandler(this.DataGridView_MouseMove);
            dataGridView.DragDrop += new DragEventHandler(this.DataGridView_DragDrop);
            dataGridView.DragEnter += new DragEventHandler(this.DataGridView_DragEnter);
            dataGridView.DragLeave += new EventHandler(this.DataGridView_DragLeave);
            dataGridView.DragOver += new DragEventHandler(this.DataGridView_DragOver);

            _ignoreEvent = false;
        }

        /// <summary>
        /// Replaces the designer's fixed captions with texts looked up by key.
        /// </summary>
        protected override void SetTexts()
        {
            base.SetTexts();
            this.labelDescription.Text = Bratazo.LocalizedText.Get("LABEL_DESCRIPTION", "Description");
            this.labelDimmTime.Text = Bratazo.LocalizedText.Get("LABEL_DIM_TIME", "Dimm Time");
            this.buttonDownload.Text = Bratazo.LocalizedText.Get("BUTTON_DOWNLOAD", "Download");
        }

        /// <summary>
        /// Persists the controller only when this view recorded unsaved changes.
        /// </summary>
        public override void ViewDidDisappear()
        {
            base.ViewDidDisappear();

            if (IsDirty)
            {
                Dalie64Controller.Instance.Serialize();
            }
        }

        /// <summary>
        /// Event handler after the view did appear.
        /// </summary>
        public override void ViewDidAppear()
        {
            // Columns are rebuilt before the scene tree, so they exist when selecting the first
            // scene binds the grid.
            this.InitializeGridView();
            this.InitializeScenesTreeView();

            base.ViewDidAppear();
        }

        /// <summary>
        /// The setter refreshes the grid, candidate tree, description and dim-time combo under
        /// _ignoreEvent. The combo index is taken directly from DimmTimeSpan, so the enum's order
        /// must match the EnumDataSource order. The final OR carries a scene's own unsaved state
        /// into the view and never clears a pending one.
        /// </summary>
        private Scene SelectedScene
        {
            get
            {
                return _selectedScene;
            }

            set
            {
                _selectedScene = value;

                _ignoreEvent = true;
                this.UpdateGridView();
                this.UpdateItemsTreeView();
                this.textBoxDescription.Text = _selectedScene != null ? _selectedScene.Description : null;
                this.comboBoxDimmTime.DataSource = new EnumDataSource<TimeSpanEnum>("s");
                this.comboBoxDimmTime.DisplayMember = "Key";
                this.comboBoxDimmTime.SelectedIndex = (int)_selectedScene.DimmTimeSpan;
                _ignoreEvent = false;

                this.IsDirty |= _selectedScene.IsDirty;
            }
        }

        /// <summary>
        /// Setting this also enables Download only while changes are pending, and copies the flag
        /// onto the selected scene.
        /// </summary>
        private bool IsDirty
        {
            get
            {
                return _isDirty;
            }

            set
            {
                _isDirty = value;
                this.buttonDownload.Enabled = _isDirty;
                _selectedScene.IsDirty = _isDirty;
            }
        }

        /// <summary>
        /// Update the itmes treeview.
        /// </summary>
        private void UpdateItemsTreeView()
        {
            // Offers every group plus each ECG with no group, minus items already in the scene.
            // For example, with groups G1 and G2, ECG E1 ungrouped and E2 in G1, a scene holding
            // G1 shows G2 and E1.
            this.treeViewItems.Nodes.Clear();

            if (this.SelectedScene == null)
            {
                return;
            }

            TreeNode rootNode = new TreeNode(Bratazo.LocalizedText.Get("HEADER_DALI", "DALI"));

            List<ControllerItem> candidateItems = new List<ControllerItem>();

            foreach (Group group in Dalie64Controller.Instance.Groups)
            {
                candidateItems.Add(group);
            }

            // ECGs inside a group are left out here and are reached through their group.
            foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
            {
                if (ecg.Group == null)
                {
                    candidateItems.Add(ecg);
                }
            }

            // Matching uses ControllerItem equality, so an item already in the scene is not
            // offered a second time.
            foreach (SceneItem sceneItem in this.SelectedScene.Items)
            {
                if (candidateItems.Contains(sceneItem.Item))
                {
                    candidateItems.Remove(sceneItem.Item);
                }
            }

            foreach (ControllerItem ci in candidateItems)
            {
                TreeNode node = new TreeNode(ci.Name);
                node.Tag = ci;
                // The label becomes "Name (Description)" only when a description exists.
                if (!string.IsNullOrEmpty(ci.Description))
                {
                    node.Text += " (" + ci.Description + ")";
                }

                rootNode.Nodes.Add(node);
            }

            // The root is added only when it has children, so the tree stays empty once every
            // candidate is in the scene.
            if (rootNode.Nodes.Count > 0)
            {
                this.treeViewItems.Nodes.Add(rootNode);

                rootNode.Expand();
            }
        }

        /// <summary>
        /// Rebuilds the scene list under a wait cursor, with each node's Tag holding its Scene, and
        /// selects the first scene if there is one.
        /// </summary>
        private void InitializeScenesTreeView()
        {
            using (new WaitCursor())
            {
                this.treeViewScenes.Nodes.Clear();

                TreeNode rootNode = new TreeNode(Bratazo.LocalizedText.Get("HEADER_DALI", "DALI"));
                this.treeViewScenes.Nodes.Add(rootNode);

                foreach (Scene scene in Dalie64Controller.Instance.Scenes)
                {
                    TreeNode node = new TreeNode(scene.DisplayName);
                    node.Tag = scene;
                    rootNode.Nodes.Add(node);
                }

                // Expand the nodes, to show all groups
                rootNode.Expand();

                // With no scenes, nothing is selected and SelectedScene keeps its previous value.
                if (rootNode.Nodes.Count > 0)
                {
                    this.treeViewScenes.SelectedNode = rootNode.Nodes[0];
                }
            }
        }

        private void InitializeGridView()
        {
            // Automatic column generation is off, so only the two columns below appear.
            dataGridView.AutoGenerateColumns = false;
            dataGridView.Columns.Clear();

            // create itemName column
            DataGridViewTextBoxColumn itemNameColumn = new DataGridViewTextBoxColumn();
            itemNameColumn.DataPropertyName = "ItemName";
            itemNameColumn.HeaderText = null;
            itemNameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            // create combobox column
            DataGridViewComboBoxColumn valueColumn = new DataGridViewComboBoxColumn();
            // Hides the drop-down button until the cell is edited. The list comes from
            // ItemValueEnum, shows Key, and stores Value into ItemValueValue.
            valueColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            valueColumn.DataPropertyName = "ItemValueValue";
            valueColumn.DataSource = new EnumDataSource<ItemValueEnum>("%");
            valueColumn.DisplayMember = "Key";
            valueColumn.ValueMember = "Value";
            valueColumn.HeaderText = Bratazo.LocalizedText.Get("COLUMN_VALUE_TEXT", "Value");
            valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            this.dataGridView.DataError += new DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(this.dataGridView_EditingControlShowing);

            dataGridView.Columns.Add(itemNameColumn);
            dataGridView.Columns.Add(valueColumn);
        }

        private void UpdateGridView()
        {
            if (this.SelectedScene != null)
            {
                // The BindingList wraps the scene's own list, so grid edits reach the scene. Adds
                // and removes made directly on that list raise no change events, which is why the
                // handlers call this again afterwards.
                dataGridView.DataSource = new BindingList<SceneItem>(this.SelectedScene.Items);
            }
            else
            {
                dataGridView.DataSource = null;
            }
        }

        /// <summary>
        /// Event handler for the selection of a new treeview node.
        /// </summary>
        /// <param name="sender">The calling object.</param>
        /// <param name="e">Event arguments.</param>
        private void TreeViewScenes_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The root node has no Tag, so selecting it keeps the current scene.
            if (_ignoreEvent == false && e.Node.Tag != null)
            {
                this.SelectedScene = e.Node.Tag as Scene;
            }
        }

        private void TreeViewItems_ItemDrag(object sender, ItemDragEventArgs e)
        {
            TreeNode nodeDrag = (TreeNode)e.Item;
            if (nodeDrag != null)
            {
                if (nodeDrag.Tag is ControllerItem)
                {
                    // The data object's format is the item's runtime type, Group or ETSECG, which
                    // the grid's DragEnter and DragDrop test for.
                    treeViewItems.DoDragDrop(nodeDrag.Tag as ControllerItem, DragDropEffects.Move);
                }
            }
        }

        private void TreeViewItems_DragEnter(object sender, DragEventArgs e)
        {
            // Only rows dragged from the grid, which carry a SceneItem, may drop here.
            if (e.Data.GetDataPresent(typeof(SceneItem)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void TreeViewItems_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(SceneItem)))
            {
                SceneItem sceneItem = e.Data.GetData(typeof(SceneItem)) as SceneItem;
                // The removed item becomes a candidate again after the rebuild below.
                SelectedScene.Items.Remove(sceneItem);
                this.IsDirty = true;
                this.UpdateGridView();
                this.UpdateItemsTreeView();
            }
        }

        private void DataGridView_DragOver(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Group)) || e.Data.GetDataPresent(typeof(ETSECG)))
            {
                e.Effect = DragDropEffects.Move;

                // Drag coordinates are in screen space and must be converted before HitTest. The
                // row selection only highlights the target, because a drop always appends.
                Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
                var hit = dataGridView.HitTest(clientPoint.X, clientPoint.Y);
                if (hit != null && hit.RowIndex >= 0 && hit.RowIndex < dataGridView.Rows.Count)
                {
                    dataGridView.Rows[hit.RowIndex].Selected = true;
                }
            }
        }

        private void DataGridView_DragLeave(object sender, EventArgs e)
        {
            Trace.WriteLine("DataGridView_DragLeave");
        }

        private void DataGridView_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(Group)) || e.Data.GetDataPresent(typeof(ETSECG)))
            {
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// Builds a SceneItem with only Item set and appends it to the end of the scene, then
        /// rebinds the grid and drops the item from the candidate list.
        /// </summary>
        private void DataGridView_DragDrop(object sender, DragEventArgs e)
        {
            Trace.WriteLine("DataGridView_DragDrop");

            ControllerItem draggedItem = null;

            if (e.Data.GetDataPresent(typeof(Group)))
            {
                draggedItem = e.Data.GetData(typeof(Group)) as Group;
            }
            else if (e.Data.GetDataPresent(typeof(ETSECG)))
            {
                draggedItem = e.Data.GetData(typeof(ETSECG)) as ETSECG;
            }

            // Any other dragged type is ignored without changing the scene.
            if (draggedItem == null)
            {
                return;
            }

            SceneItem item = new SceneItem();
            item.Item = draggedItem;

            this.IsDirty = true;
            this.SelectedScene.Items.Add(item);
            this.UpdateGridView();
            this.UpdateItemsTreeView();
        }

        /// <summary>
        /// Event handler for a drag'n'drop action.
        /// </summary>
        /// <param name="sender">Calling object.</param>
        /// <param name="e">Event arguments.</param>
        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // Any mouse move with the left button held starts a drag of the current row;
            // DoDragDrop does not return until the drag ends.
            if (e.Button == MouseButtons.Left)
            {
                if (dataGridView.CurrentRow == null)
                {
                    return;
                }

                var sceneItem = dataGridView.CurrentRow.DataBoundItem as SceneItem;
                dataGridView.DoDragDrop(sceneItem, DragDropEffects.Move);
            }
        }

        private void ButtonDownload_Click(object sender, EventArgs e)
        {
            Trace.WriteLine("ButtonDownload_Click");

            using (new WaitCursor())
            {
                try
                {
                    // A null address is passed when IP access is disabled on the controller.
                    System.Net.IPAddress ipAddress = Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null;
                    using (var connection = new IPDeviceConnection(ipAddress, Dalie64Controller.Instance.Port, this.Handle, this.Device))
                    {
                        Dalie64Controller.Instance.WriteScenes(connection, this);
                    }

                    // On success the view and every scene, not only the selected one, are marked
                    // saved.
                    IsDirty = false;
                    foreach (Scene scene in Dalie64Controller.Instance.Scenes)
                    {
                        scene.IsDirty = false;
                    }
                }
                catch (Exception ex)
                {
                    // On failure the sync error is shown and the view stays dirty, so Download
                    // remains enabled.
                    Trace.WriteLine("ButtonDownload_Click", ex);

                    this.ShowMessageBox(
                        Bratazo.LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"),
                        string.Format(Bratazo.LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));

                    IsDirty = true;
                }

                // Runs after success and after failure alike.
                ResetProgressIndicator();
            }
        }

        private void TextBoxDescription_TextChanged(object sender, EventArgs e)
        {
            if (this.SelectedScene == null)
            {
                return;
            }

            // The scene's tree label is rebuilt from DisplayName. This handler is not guarded by
            // _ignoreEvent, so it also runs when the SelectedScene setter fills the text box.
            this.SelectedScene.Description = (sender as TextBox).Text;
            foreach (TreeNode node in treeViewScenes.Nodes[0].Nodes)
            {
                if (node.Tag == SelectedScene)
                {
                    node.Text = SelectedScene.DisplayName;
                    break;
                }
            }
        }

        private void ComboBoxDimmTime_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SelectedScene == null || _ignoreEvent)
            {
                return;
            }

            // The combo index is cast straight to TimeSpanEnum, so enum values must run 0, 1, 2 in
            // list order.
            this.SelectedScene.DimmTimeSpan = (TimeSpanEnum)comboBoxDimmTime.SelectedIndex;

            this.IsDirty = true;
        }

        private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Having a handler at all stops the grid from showing its default error dialog for bad
            // cell values.
            e.Cancel = true;
        }

        private void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            this.IsDirty = true;
        }

        private void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var callingComboBox = e.Control as ComboBox;
            if (callingComboBox != null)
            {
                // The grid reuses one editing control for every cell, so the handler is removed
                // before it is added to keep exactly one subscription.
                callingComboBox.SelectedIndexChanged -= new EventHandler(this.ComboBoxValue_SelectedIndexChanged);
                callingComboBox.SelectedIndexChanged += new EventHandler(this.ComboBoxValue_SelectedIndexChanged);
            }
        }

        private void ComboBoxValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            if (cbo.SelectedValue != null)
            {
                if (dataGridView.SelectedRows.Count > 0)
                {
                    // With full-row selection and single selection, this is the row whose value is
                    // being edited.
                    SceneItem sceneItem = dataGridView.SelectedRows[0].DataBoundItem as SceneItem;

                    try
                    {
                        // SelectedValue is normally the int from ValueMember. When the conversion
                        // throws, the value is unpacked from a KeyValuePair instead.
                        sceneItem.ItemValueValue = Convert.ToInt32(cbo.SelectedValue);
                    }
                    catch
                    {
                        var selectedObjectValue = (KeyValuePair<String, int>)cbo.SelectedValue;
                        sceneItem.ItemValueValue = selectedObjectValue.Value;
                    }
                    // Under Mono the grid cannot commit the shown text ("80 %") and raises no
                    // CurrentCellDirtyStateChanged: the edit ends here and the view is marked dirty.
                    this.IsDirty = true;
                    this.dataGridView.CancelEdit();
                }
            }
        }

        private void sceneContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        private void assignColorToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
    }
}
