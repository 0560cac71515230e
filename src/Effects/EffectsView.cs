/*
 * Edits the steps of the controller's effects in a WinForms view. The left tree lists every
 * effect; selecting one binds its Steps to the grid and rebuilds the right-hand palette of a
 * delay, all groups and ungrouped ECGs. Dragging a palette entry onto the grid adds a step after
 * the row it lands on, dragging a row moves it, and dropping a row on the palette removes it. Each
 * edit sets IsDirty, which enables Download. Download writes the effects to the device, and
 * leaving the view serializes the controller while it is still dirty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn.Effects
{
    /// <summary>
    /// ContentView supplies SetTexts, ViewDidAppear, ViewDidDisappear, Device, ShowMessageBox and
    /// ResetProgressIndicator, all used below.
    /// </summary>
    public class EffectsView : ContentView
    {
        private System.ComponentModel.IContainer components;
        private TreeView treeViewEffects;
        private DataGridView dataGridView;
        private SplitContainer splitContainer1;
        private TreeView treeViewItems;
        private Button buttonDownload;
        private Label labelDescription;
        private TextBox textBoxDescription;
        private CheckBox checkBoxRepeating;
        /// <summary>
        /// The effect whose steps are bound to the grid, or null when none is selected. Assign it
        /// through SelectedEffect so the grid, palette and controls follow.
        /// </summary>
        private Effect _selectedEffect;
        /// <summary>
        /// Backing field of IsDirty. Assign through the property so the Download button tracks it.
        /// </summary>
        private bool _isDirty;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a split container holds the effects tree on the left. On the right are
        /// the step grid, the palette tree, the description box, the Repeating check box and
        /// Download. Grid and palette have AllowDrop set; their other drag events are wired in the
        /// constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewEffects = new System.Windows.Forms.TreeView();
            this.checkBoxRepeating = new System.Windows.Forms.CheckBox();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.buttonDownload = new System.Windows.Forms.Button();
            this.treeViewItems = new System.Windows.Forms.TreeView();
            this.dataGridView = new System.Windows.Forms.DataGridView();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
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
            this.splitContainer1.Panel1.Controls.Add(this.treeViewEffects);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.checkBoxRepeating);
            this.splitContainer1.Panel2.Controls.Add(this.textBoxDescription);
            this.splitContainer1.Panel2.Controls.Add(this.labelDescription);
            this.splitContainer1.Panel2.Controls.Add(this.buttonDownload);
            this.splitContainer1.Panel2.Controls.Add(this.treeViewItems);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView);
            this.splitContainer1.Size = new System.Drawing.Size(1004, 460);
            this.splitContainer1.SplitterDistance = 167;
            this.splitContainer1.TabIndex = 2;
            // 
            // treeViewEffects
            // 
            this.treeViewEffects.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.treeViewEffects.HideSelection = false;
            this.treeViewEffects.Location = new System.Drawing.Point(4, 2);
            this.treeViewEffects.Name = "treeViewEffects";
            this.treeViewEffects.Size = new System.Drawing.Size(163, 456);
            this.treeViewEffects.TabIndex = 3;
            this.treeViewEffects.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewEffects_AfterSelect);
            // 
            // checkBoxRepeating
            // 
            this.checkBoxRepeating.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxRepeating.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxRepeating.Location = new System.Drawing.Point(4, 386);
            this.checkBoxRepeating.Name = "checkBoxRepeating";
            this.checkBoxRepeating.Size = new System.Drawing.Size(96, 24);
            this.checkBoxRepeating.TabIndex = 7;
            this.checkBoxRepeating.Text = "Repeating";
            this.checkBoxRepeating.UseVisualStyleBackColor = true;
            this.checkBoxRepeating.CheckedChanged += new System.EventHandler(this.CheckBoxRepeating_CheckedChanged);
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.AcceptsReturn = true;
            this.textBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDescription.Location = new System.Drawing.Point(86, 360);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(503, 20);
            this.textBoxDescription.TabIndex = 6;
            this.textBoxDescription.TextChanged += new System.EventHandler(this.TextBoxDescription_TextChanged);
            // 
            // labelDescription
            // 
            this.labelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDescription.Location = new System.Drawing.Point(4, 360);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(76, 20);
            this.labelDescription.TabIndex = 5;
            this.labelDescription.Text = "Description:";
            this.labelDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDownload
            // 
            this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDownload.Location = new System.Drawing.Point(680, 424);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new System.Drawing.Size(132, 24);
            this.buttonDownload.TabIndex = 4;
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
            this.treeViewItems.TabIndex = 3;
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
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView.Location = new System.Drawing.Point(2, 2);
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(587, 350);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CurrentCellDirtyStateChanged += new System.EventHandler(dataGridView_CurrentCellDirtyStateChanged);
            // 
            // EffectsView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(1004, 460);
            this.Name = "EffectsView";
            this.Size = new System.Drawing.Size(1004, 460);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }
        /// <summary>
        /// True only while the SelectedEffect setter fills the description and check box, so their
        /// change handlers do not mark the view dirty.
        /// </summary>
        bool isLoading;

        public EffectsView()
        {
            InitializeComponent();
            // The columns are built before selecting the first effect node, whose AfterSelect
            // binds that effect's steps to the grid.
            InitializeGridView();
            InitializeEffectsTreeView();
            UpdateItemsTreeView();
            dataGridView.CellClick += new DataGridViewCellEventHandler(DataGridView_CellClick);
            dataGridView.CellFormatting += new DataGridViewCellFormattingEventHandler(DataGridView_CellFormatting);
            dataGridView.DataBindingComplete += new DataGridViewBindingCompleteEventHandler(DataGridView_DataBindingComplete);
            treeViewItems.ItemDrag += new ItemDragEventHandler(TreeViewItems_ItemDrag);
            treeViewItems.DragEnter += new DragEventHandler(TreeViewItems_DragEnter);
            treeViewItems.DragDrop += new DragEventHandler(TreeViewItems_DragDrop);
            dataGridView.MouseMove += new MouseEventHandler(DataGridView_MouseMove);
            dataGridView.DragDrop += new DragEventHandler(DataGridView_DragDrop);
            dataGridView.DragEnter += new DragEventHandler(DataGridView_DragEnter);
            dataGridView.DragLeave += new EventHandler(DataGridView_DragLeave);
            dataGridView.DragOver += new DragEventHandler(DataGridView_DragOver);
            // Download starts disabled, whatever the first selection's saved IsDirty flag did to
            // the view above.
            this.IsDirty = false;
        }

        /// <summary>
        /// Replaces the designer's fixed captions with localized ones, with English as the
        /// fallback.
        /// </summary>
        protected override void SetTexts()
        {
            base.SetTexts();

            labelDescription.Text = LocalizedText.Get("LABEL_DESCRIPTION", "Description");
            checkBoxRepeating.Text = LocalizedText.Get("CHECKBOX_REPEATING_TEXT", "Repeating");
            buttonDownload.Text = LocalizedText.Get("BUTTON_DOWNLOAD", "Download");
        }

        /// <summary>
        /// Runs after each binding: value cells (column 1) of delay steps become read-only, so a
        /// delay keeps only its time.
        /// </summary>
        private void DataGridView_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            // deactivate the value cell for delay
            for (int i = 0; i < dataGridView.Rows.Count; i++)
            {
                DataGridViewRow row = dataGridView.Rows[i];

                if (row.DataBoundItem is EffectStep)
                {
                    if (((EffectStep)row.DataBoundItem).Item is EffectDelay)
                    {
                        row.Cells[1].ReadOnly = true;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the value cell of a delay row as empty text. FormattingApplied stops the grid from
        /// formatting the bound value further.
        /// </summary>
        private void DataGridView_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // readonly value for delay
            if ((e.ColumnIndex == 1) && (dataGridView.Rows[e.RowIndex].DataBoundItem is EffectStep))
            {
                EffectStep eStep = (EffectStep)dataGridView.Rows[e.RowIndex].DataBoundItem;
                if (eStep.Item is EffectDelay)
                {
                    e.FormattingApplied = true;
                    e.Value = "";
                }
            }
        }

        /// <summary>
        /// opens comboboxes on single click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGridView_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // BeginEdit(true) enters edit mode with the content selected. For value and time cells
            // the editor is a ComboBox, and dropping it down opens the list in the same click.
            dataGridView.BeginEdit(true);
            ComboBox comboBox = dataGridView.EditingControl as ComboBox;
            if (comboBox != null)
            {
                comboBox.DroppedDown = true;
            }
        }

        private Effect SelectedEffect
        {
            get
            {
                return _selectedEffect;
            }
            set
            {
                // The grid and palette are rebuilt first from the new value, then the controls are
                // loaded under isLoading.
                _selectedEffect = value;
                UpdateGridView();
                UpdateItemsTreeView();

                isLoading = true;
                if (_selectedEffect != null)
                {
                    textBoxDescription.Text = _selectedEffect.Description;
                    checkBoxRepeating.Checked = _selectedEffect.IsRepeating;
                    // The check box is locked while bit 0x02 of Mode is set.
                    checkBoxRepeating.Enabled = ((_selectedEffect.Mode & 0x02) == 0);
                    // OR rather than assignment: selecting a clean effect never clears a pending
                    // dirty state, while an effect saved as dirty makes the view dirty.
                    IsDirty |= _selectedEffect.IsDirty;
                }
                else
                {
                    // With no effect, the controls reset to blank, unchecked and enabled.
                    textBoxDescription.Text = null;
                    checkBoxRepeating.Checked = false;
                    checkBoxRepeating.Enabled = true;
                }

                isLoading = false;

            }
        }

        /// <summary>
        /// The setter also enables or disables Download; for example, false after a successful
        /// download greys the button out.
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
                buttonDownload.Enabled = _isDirty;
            }
        }

        /// <summary>
        /// Rebuilt from scratch on every selection, drop and removal. It stays empty while no
        /// effect is selected.
        /// </summary>
        private void UpdateItemsTreeView()
        {
            // get the selected effect
            treeViewItems.Nodes.Clear();
            if (this.SelectedEffect == null)
            {
                return;
            }

            // create a new top node for DALI
            TreeNode daliNode = new TreeNode(LocalizedText.Get("HEADER_DALI", "DALI"));
            // add a delay item and insert it to the tree
            EffectDelay delayItem = new EffectDelay();
            // A new EffectDelay is made on each rebuild. A step created from a drop keeps the
            // instance it was given, and the rebuild after the drop puts a fresh one in the
            // palette.
            TreeNode delayNode = new TreeNode(delayItem.Name);
            delayNode.Tag = delayItem;
            daliNode.Nodes.Add(delayNode);

            // query all groups and ungrouped lamps/ballasts
            List<ControllerItem> items = new List<ControllerItem>();
            // All groups are listed, but ECGs only when their Group is null, so a grouped ECG is
            // reachable only through its group.
            foreach (Group grp in Dalie64Controller.Instance.Groups)
            {
                items.Add(grp);
            }
            foreach (ETSECG ecg in Dalie64Controller.Instance.ECGs)
            {
                if (ecg.Group == null)
                {
                    items.Add(ecg);
                }
            }

            // add them to the daliNode
            foreach (ControllerItem item in items)
            {
                TreeNode itemNode = new TreeNode(item.Name);
                if (!String.IsNullOrEmpty(item.Description))
                {
                    // Example: item "Group 1" with description "Hall" shows as "Group 1 (Hall)";
                    // an empty description adds nothing.
                    itemNode.Text = itemNode.Text + " (" + item.Description + ")";
                }
                itemNode.Tag = item;
                daliNode.Nodes.Add(itemNode);
            }

            // add the node with the subnodes to the tree view
            if (daliNode.Nodes.Count > 0)
            {
                treeViewItems.Nodes.Add(daliNode);
                daliNode.Expand();
            }
        }

        private void InitializeEffectsTreeView()
        {
            // The wait cursor covers building the tree, including the AfterSelect raised by
            // selecting the first node.
            using (new WaitCursor())
            {
                // create root node for DALI
                treeViewEffects.Nodes.Clear();
                TreeNode daliNode = new TreeNode(LocalizedText.Get("HEADER_DALI", "DALI"));
                treeViewEffects.Nodes.Add(daliNode);
                // add the effects
                foreach (Effect eff in Dalie64Controller.Instance.Efx)
                {
                    TreeNode effNode = new TreeNode(eff.DisplayName);
                    // The Tag holds the Effect itself; AfterSelect and the description handler
                    // find the effect through it.
                    effNode.Tag = eff;
                    daliNode.Nodes.Add(effNode);
                }
                daliNode.Expand();

                // select the first node
                if (daliNode.Nodes.Count > 0)
                {
                    // Assigning SelectedNode raises AfterSelect, which sets SelectedEffect. With
                    // no effects, no node is selected here.
                    treeViewEffects.SelectedNode = daliNode.Nodes[0];
                }
            }
        }

        private void InitializeGridView()
        {
            // With AutoGenerateColumns off, the grid has only the three columns below. The
            // read-only, formatting and combo handlers rely on their positions: 0 name, 1 value, 2
            // time.
            dataGridView.AutoGenerateColumns = false;
            // Steps still bound from an earlier showing go first: under Mono, clearing the columns
            // of a bound grid fails in OnCellLeave.
            dataGridView.DataSource = null;
            dataGridView.Columns.Clear();

            // generate the columns
            DataGridViewTextBoxColumn nameColumn = new DataGridViewTextBoxColumn();
            nameColumn.DataPropertyName = "ItemName";
            nameColumn.HeaderText = null;
            nameColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            DataGridViewComboBoxColumn valueColumn = new DataGridViewComboBoxColumn();
            // DisplayStyle Nothing draws the cell as plain text without a drop-down button until
            // it is edited.
            valueColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            // Bound to the step's ItemValueValue. The entries show Key and store Value, which is
            // matched against the bound value.
            valueColumn.DataPropertyName = "ItemValueValue";
            valueColumn.DataSource = new EnumDataSource<ItemValueEnum>("%");
            valueColumn.DisplayMember = "Key";
            valueColumn.ValueMember = "Value";
            valueColumn.HeaderText = LocalizedText.Get("COLUMN_VALUE_TEXT", "Value");
            valueColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            DataGridViewComboBoxColumn timeColumn = new DataGridViewComboBoxColumn();
            timeColumn.DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing;
            timeColumn.DataPropertyName = "TimeSpanValue";
            timeColumn.DataSource = new EnumDataSource<TimeSpanEnum>("s");
            timeColumn.DisplayMember = "Key";
            timeColumn.ValueMember = "Value";
            timeColumn.ValueType = typeof(TimeSpanEnum);
            timeColumn.HeaderText = LocalizedText.Get("COLUMN_TIME_TEXT", "Time");
            timeColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;

            dataGridView.Columns.Add(nameColumn);
            dataGridView.Columns.Add(valueColumn);
            dataGridView.Columns.Add(timeColumn);
            dataGridView.DataError += new DataGridViewDataErrorEventHandler(dataGridView_DataError);
            dataGridView.EditingControlShowing += new DataGridViewEditingControlShowingEventHandler(dataGridView_EditingControlShowing);
        }

        /// <summary>
        /// Assigning a fresh BindingList over Steps after each change to the list is what makes the
        /// grid show added, moved or removed steps.
        /// </summary>
        private void UpdateGridView()
        {
            if (this.SelectedEffect != null)
            {
                // assign the datasource the read effect steps of the selected effect
                dataGridView.DataSource = new BindingList<EffectStep>(this.SelectedEffect.Steps);
            }
            else
            {
                dataGridView.DataSource = null;
            }
        }

        /// <summary>
        /// Serializes the whole controller when leaving with unsent edits. IsDirty stays set, so
        /// Download is still enabled when the view returns.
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
        /// Columns and tree are rebuilt each time the view is shown, so the tree follows the
        /// controller's current Efx list.
        /// </summary>
        public override void ViewDidAppear()
        {
            // Rebuilding the effects tree also reselects the first effect, which needs the columns.
            InitializeGridView();
            InitializeEffectsTreeView();
            base.ViewDidAppear();
        }

        private void TreeViewEffects_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // The DALI root has no Tag, so selecting it keeps the current effect.
            if (e.Node.Tag != null)
            {
                // get the selected effect
                this.SelectedEffect = e.Node.Tag as Effect;
            }
        }

        #region drag and drop

        private void TreeViewItems_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // drag the tag of the current tree view node
            TreeNode currNode = (TreeNode)e.Item;
            // Only nodes whose Tag is a ControllerItem can be dragged; the DALI root has no Tag.
            if ((currNode != null) && (currNode.Tag is ControllerItem))
            {
                // The Tag itself is the drag data, so the grid's checks see its runtime type:
                // EffectDelay, Group or ETSECG.
                treeViewItems.DoDragDrop(currNode.Tag as ControllerItem, DragDropEffects.Move);
            }
        }

        private void TreeViewItems_DragEnter(object sender, DragEventArgs e)
        {
            // drag enter event
            if (e.Data.GetDataPresent(typeof(EffectStep)))
            {
                // Only grid rows (EffectStep data) are accepted here; palette entries dragged back
                // onto the palette are refused.
                e.Effect = DragDropEffects.Move;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void TreeViewItems_DragDrop(object sender, DragEventArgs e)
        {
            // drag and dropped onto tree view, delete it
            if (e.Data.GetDataPresent(typeof(EffectStep)))
            {
                EffectStep eStep = e.Data.GetData(typeof(EffectStep)) as EffectStep;
                // Removes the step by reference from the selected effect, then rebinds so its row
                // disappears.
                SelectedEffect.Steps.Remove(eStep);
                IsDirty = true;
                UpdateGridView();
                UpdateItemsTreeView();
            }
        }

        /// <summary>
        /// Unlike DragEnter, this also accepts EffectStep, so a row dragged within the grid gets
        /// the Move effect once the pointer moves. Other data leaves the effect unchanged.
        /// </summary>
        private void DataGridView_DragOver(object sender, DragEventArgs e)
        {
            // check if we can drag the specified data object
            if (e.Data.GetDataPresent(typeof(EffectDelay)) ||
                e.Data.GetDataPresent(typeof(Group)) ||
                e.Data.GetDataPresent(typeof(EffectStep)) ||
                e.Data.GetDataPresent(typeof(ETSECG)))
            {
                e.Effect = DragDropEffects.Move;
                Point clientPoint =
                    ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
                // e.X and e.Y are screen coordinates, so they are converted to grid client
                // coordinates before hit testing.
                DataGridView.HitTestInfo hti = dataGridView.HitTest(clientPoint.X, clientPoint.Y);
                if (hti != null)
                {
                    if ((hti.RowIndex >= 0) && (hti.RowIndex < dataGridView.Rows.Count))
                    {
                        // Selecting the row under the pointer shows where the drop will land,
                        // right after that row.
                        dataGridView.Rows[hti.RowIndex].Selected = true;
                    }
                }
            }
        }

        private void DataGridView_DragLeave(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("DataGridView_DragLeave");
        }

        private void DataGridView_DragEnter(object sender, DragEventArgs e)
        {
            // check if we can drag the specified data object
            if (e.Data.GetDataPresent(typeof(EffectDelay)) ||
                e.Data.GetDataPresent(typeof(Group)) ||
                e.Data.GetDataPresent(typeof(ETSECG)))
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
            System.Diagnostics.Trace.WriteLine("DataGridView_DragDrop");
            // localize controller item and effect step
            ControllerItem cItem = null;
            EffectStep eStep = null;

            // check if dragged an effect step to a new position
            if (e.Data.GetDataPresent(typeof(EffectStep)))
            {
                // EffectStep is checked first, so a dragged row is moved rather than wrapped in a
                // new step.
                eStep = e.Data.GetData(typeof(EffectStep)) as EffectStep;
            }
            // check if the data is a delay
            else if (e.Data.GetDataPresent(typeof(EffectDelay)))
            {
                cItem = e.Data.GetData(typeof(EffectDelay)) as EffectDelay;
            }
            // check if the data is a group
            else if (e.Data.GetDataPresent(typeof(Group)))
            {
                cItem = e.Data.GetData(typeof(Group)) as Group;
            }
            // check if the data is an ECG
            else if (e.Data.GetDataPresent(typeof(ETSECG)))
            {
                cItem = e.Data.GetData(typeof(ETSECG)) as ETSECG;
            }

            /*
             * We will create an effect step if the controller item is set
             * or use the effect step directly. Therefore we have to check if
             * the effect step item is already contained in the steps list. If
             * yes, we will just move it to its new location.
             */

            if (cItem != null)
            {
                // create a new effect step with the set controller item
                eStep = new EffectStep();
                // Each drop of a palette entry creates a new step, so one group can appear in
                // several steps.
                eStep.Item = cItem;
            }
            else
            {
                // Nothing recognized was dropped, so the list is left unchanged.
                if (eStep == null) return;
            }

            // determine where the item is dropped
            EffectStep insertStep = null;
            Point clientPoint = ((DataGridView)sender).PointToClient(new Point(e.X, e.Y));
            // get the row index
            DataGridView.HitTestInfo hti = dataGridView.HitTest(clientPoint.X, clientPoint.Y);
            if (hti != null)
            {
                if ((hti.RowIndex >= 0) && (hti.RowIndex < dataGridView.Rows.Count))
                {
                    // The hit row index is used directly as an index into Steps, which matches
                    // because the grid is bound to that list in order.
                    insertStep = SelectedEffect.Steps[hti.RowIndex];
                }
            }

            // check if the item was already contained
            if (SelectedEffect.Steps.Contains(eStep))
            {
                // Dropping a row onto itself returns early, leaving the dirty flag and the binding
                // untouched.
                if (eStep == insertStep)
                {
                    // same item dropped in the same row? cancel
                    return;
                }

                // contained item needs to be removed first
                SelectedEffect.Steps.Remove(eStep);
            }

            // The index is looked up after the removal above. Example with steps A, B, C: moving A
            // onto C leaves B, C, finds C at 1 and inserts at 2, giving B, C, A. Dropping a new D
            // on B gives A, B, D, C.
            if (insertStep != null)
            {
                // the item dropped is contained in the list of steps, insert the new
                // item after it
                int index = SelectedEffect.Steps.IndexOf(insertStep);
                // +1 because elsewise the item would be inserted **before** the selected one
                SelectedEffect.Steps.Insert(index + 1, eStep);
            }
            else
            {
                // otherwise simply add it to the end
                SelectedEffect.Steps.Add(eStep);
            }

            // Every completed drop marks the view dirty and rebuilds the grid and palette.
            IsDirty = true;
            UpdateGridView();
            UpdateItemsTreeView();
        }

        private void DataGridView_MouseMove(object sender, MouseEventArgs e)
        {
            // Any move with the left button held starts dragging the current row's step.
            // DoDragDrop returns only when that drag ends.
            if (e.Button == MouseButtons.Left)
            {

                // No current row means nothing to drag, for example when the effect has no steps.
                if (dataGridView.CurrentRow == null)
                {
                    return;
                }

                EffectStep eStep =
                    dataGridView.CurrentRow.DataBoundItem as EffectStep;
                dataGridView.DoDragDrop(eStep, DragDropEffects.Move);
            }
        }
        #endregion

        private void TextBoxDescription_TextChanged(object sender, EventArgs e)
        {
            // The model is written on every keystroke, including when the setter loads the text;
            // only a typed change marks the view dirty.
            SelectedEffect.Description = ((TextBox)sender).Text;
            if (!isLoading)
            {
                IsDirty = true;
            }

            // update the text in the effects tree view
            foreach (TreeNode node in treeViewEffects.Nodes[0].Nodes)
            {
                // Nodes under the DALI root are matched by reference to the selected Effect, and
                // only that node's text is refreshed to DisplayName.
                if ((Effect)node.Tag == SelectedEffect)
                {
                    node.Text = SelectedEffect.DisplayName;
                    break;
                }
            }
        }

        private void ButtonDownload_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Trace.WriteLine("ButtonDownload_Click");
            // The wait cursor covers both the write and any error message. ResetProgressIndicator
            // runs after success and failure alike.
            using (new WaitCursor())
            {
                // create the connection
                try
                {


                    // The IP is passed only when IPEnabled is set; otherwise null goes in, along
                    // with the port, this control's handle and Device.
                    using (IPDeviceConnection connection = new IPDeviceConnection(
                        Dalie64Controller.Instance.IPEnabled ? Dalie64Controller.Instance.IP : null,
                        Dalie64Controller.Instance.Port,
                        this.Handle,
                        Device))
                    {
                        Dalie64Controller.Instance.WriteEffects(connection, this);
                    }
                    // Reached only when WriteEffects returns and the connection is disposed
                    // without an exception.
                    IsDirty = false;

                }
                catch (Exception exception)
                {
                    // someone pushed the stop button during syncing, so it's dirty
                    IsDirty = true;
                    System.Diagnostics.Trace.WriteLine(exception, "ButtonDownload_Click");
                    // Any exception is traced and reported with the localized sync-error title and
                    // text, without the exception's details.
                    ShowMessageBox(LocalizedText.Get("MSGBOX_TITLE_SYNCERROR", "Sync Error"), String.Format(LocalizedText.Get("MSGBOX_TEXT_SYNCERROR", "check phy. address")));
                }
                this.ResetProgressIndicator();
            }
        }

        private void CheckBoxRepeating_CheckedChanged(object sender, EventArgs e)
        {
            // Writes bit 0 of Mode at once, even while loading; only user toggles set IsDirty.
            SelectedEffect.IsRepeating = checkBoxRepeating.Checked;
            if (!isLoading)
            {
                IsDirty = true;
            }
        }

        void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Every data error is answered by cancelling the operation that raised it; nothing is
            // traced or shown.
            e.Cancel = true;
        }

        void dataGridView_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            ComboBox callingComboBox = e.Control as ComboBox;
            if (callingComboBox != null)
            {
                // The grid reuses its editing control, so removing the handler before adding it
                // keeps one subscription per ComboBox.
                callingComboBox.SelectedIndexChanged -= new EventHandler(ComboBox_SelectedIndexChanged);
                callingComboBox.SelectedIndexChanged += new EventHandler(ComboBox_SelectedIndexChanged);
            }
        }

        /// <summary>
        /// Writes the chosen entry into the edited step, as ScenesView does for its items.
        /// </summary>
        void ComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ComboBox cbo = (ComboBox)sender;
            if (cbo.SelectedValue != null && dataGridView.CurrentRow != null)
            {
                EffectStep eStep = (EffectStep)dataGridView.CurrentRow.DataBoundItem;
                // Column 2 is the time column, column 1 the value column.
                if (dataGridView.CurrentCell.ColumnIndex == 2)
                {
                    // SelectedValue carries the chosen entry's Value, which is converted to int
                    // and written straight to the step.
                    eStep.TimeSpanValue = Convert.ToInt32(cbo.SelectedValue);
                }
                else
                {
                    eStep.ItemValueValue = Convert.ToInt32(cbo.SelectedValue);
                }
                // Under Mono the grid cannot commit the shown text ("80 %") and raises no
                // CurrentCellDirtyStateChanged: the edit ends here and the view is marked dirty.
                IsDirty = true;
                // CancelEdit discards the grid's pending cell value, since the step already holds
                // the chosen value.
                dataGridView.CancelEdit();
            }
        }

        void dataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Raised when the current cell first gets an uncommitted change; every such edit
            // counts as dirty.
            IsDirty = true;
        }
    }
}
