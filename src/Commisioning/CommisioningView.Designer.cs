#pragma warning disable 1591

namespace BRATAZO.Dalie64PlugIn.Commisioning
{
    public partial class CommisioningView
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommisioningView));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.treeViewGroups = new System.Windows.Forms.TreeView();
            this.imageListTreeView = new System.Windows.Forms.ImageList(this.components);
            this.labelDatagridTitle = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.labelHint = new System.Windows.Forms.Label();
            this.buttonCommissioning = new System.Windows.Forms.Button();
            this.buttonSync = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.buttonAddDummy = new System.Windows.Forms.Button();
            this.buttonReadStatus = new System.Windows.Forms.Button();
            this.checkBoxAutoFlash = new System.Windows.Forms.CheckBox();
            this.treeViewDeviceECGs = new System.Windows.Forms.TreeView();
            this.dataGridView = new BRATAZO.Dalie64PlugIn.Comissioning.KeyCtrlDataGridView();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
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
            this.splitContainer1.Panel1.Controls.Add(this.treeViewGroups);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.labelDatagridTitle);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox2);
            this.splitContainer1.Panel2.Controls.Add(this.groupBox1);
            this.splitContainer1.Panel2.Controls.Add(this.treeViewDeviceECGs);
            this.splitContainer1.Panel2.Controls.Add(this.dataGridView);
            this.splitContainer1.Size = new System.Drawing.Size(1004, 460);
            this.splitContainer1.SplitterDistance = 224;
            this.splitContainer1.TabIndex = 0;
            // 
            // treeViewGroups
            // 
            this.treeViewGroups.AllowDrop = true;
            this.treeViewGroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewGroups.ImageIndex = 0;
            this.treeViewGroups.ImageList = this.imageListTreeView;
            this.treeViewGroups.Location = new System.Drawing.Point(4, 2);
            this.treeViewGroups.Name = "treeViewGroups";
            this.treeViewGroups.SelectedImageIndex = 0;
            this.treeViewGroups.Size = new System.Drawing.Size(219, 456);
            this.treeViewGroups.TabIndex = 3;
            this.treeViewGroups.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewGroups_AfterSelect);
            this.treeViewGroups.DoubleClick += new System.EventHandler(this.treeViewGroups_DoubleClick);
            // 
            // imageListTreeView
            // 
            this.imageListTreeView.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListTreeView.ImageStream")));
            this.imageListTreeView.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListTreeView.Images.SetKeyName(0, "Transparent.png");
            this.imageListTreeView.Images.SetKeyName(1, "evg.png");
            this.imageListTreeView.Images.SetKeyName(2, "clip.png");
            this.imageListTreeView.Images.SetKeyName(3, "group.gif");
            this.imageListTreeView.Images.SetKeyName(4, "EVG_Batterie_schalter.png");
            this.imageListTreeView.Images.SetKeyName(5, "EVG_Batterie.png");
            this.imageListTreeView.Images.SetKeyName(6, "options.gif");
            this.imageListTreeView.Images.SetKeyName(7, "EVG_Batterie_zentra.png");
            this.imageListTreeView.Images.SetKeyName(8, "RGB1.PNG");
            // 
            // labelDatagridTitle
            // 
            this.labelDatagridTitle.AutoSize = true;
            this.labelDatagridTitle.Location = new System.Drawing.Point(4, 4);
            this.labelDatagridTitle.Name = "labelDatagridTitle";
            this.labelDatagridTitle.Size = new System.Drawing.Size(136, 13);
            this.labelDatagridTitle.TabIndex = 5;
            this.labelDatagridTitle.Text = "label1kljhfgklhsdfklghdsklgf";
            // 
            // groupBox2
            // 
            this.groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox2.BackColor = System.Drawing.Color.Transparent;
            this.groupBox2.Controls.Add(this.labelHint);
            this.groupBox2.Controls.Add(this.buttonCommissioning);
            this.groupBox2.Controls.Add(this.buttonSync);
            this.groupBox2.Location = new System.Drawing.Point(3, 360);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(600, 92);
            this.groupBox2.TabIndex = 4;
            this.groupBox2.TabStop = false;
            this.groupBox2.UseCompatibleTextRendering = true;
            // 
            // labelHint
            // 
            this.labelHint.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelHint.Location = new System.Drawing.Point(6, 59);
            this.labelHint.Name = "labelHint";
            this.labelHint.Size = new System.Drawing.Size(483, 23);
            this.labelHint.TabIndex = 6;
            this.labelHint.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // buttonCommissioning
            // 
            this.buttonCommissioning.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCommissioning.Location = new System.Drawing.Point(495, 58);
            this.buttonCommissioning.Name = "buttonCommissioning";
            this.buttonCommissioning.Size = new System.Drawing.Size(99, 24);
            this.buttonCommissioning.TabIndex = 5;
            this.buttonCommissioning.Text = "Commsioning";
            this.buttonCommissioning.UseVisualStyleBackColor = true;
            this.buttonCommissioning.Click += new System.EventHandler(this.ButtonDownload_Click);
            // 
            // buttonSync
            // 
            this.buttonSync.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSync.Location = new System.Drawing.Point(495, 19);
            this.buttonSync.Name = "buttonSync";
            this.buttonSync.Size = new System.Drawing.Size(99, 24);
            this.buttonSync.TabIndex = 6;
            this.buttonSync.Text = "Sync";
            this.buttonSync.UseVisualStyleBackColor = true;
            this.buttonSync.Click += new System.EventHandler(this.ButtonSync_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBox1.BackColor = System.Drawing.Color.Transparent;
            this.groupBox1.Controls.Add(this.buttonAddDummy);
            this.groupBox1.Controls.Add(this.buttonReadStatus);
            this.groupBox1.Controls.Add(this.checkBoxAutoFlash);
            this.groupBox1.Location = new System.Drawing.Point(609, 360);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(160, 92);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            this.groupBox1.UseCompatibleTextRendering = true;
            // 
            // buttonAddDummy
            // 
            this.buttonAddDummy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddDummy.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.buttonAddDummy.Location = new System.Drawing.Point(6, 58);
            this.buttonAddDummy.Name = "buttonAddDummy";
            this.buttonAddDummy.Size = new System.Drawing.Size(70, 24);
            this.buttonAddDummy.TabIndex = 8;
            this.buttonAddDummy.Text = "Dummy +";
            this.buttonAddDummy.UseVisualStyleBackColor = true;
            this.buttonAddDummy.Click += new System.EventHandler(this.ButtonAddDummy_Click);
            // 
            // buttonReadStatus
            // 
            this.buttonReadStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonReadStatus.Location = new System.Drawing.Point(89, 58);
            this.buttonReadStatus.Name = "buttonReadStatus";
            this.buttonReadStatus.Size = new System.Drawing.Size(65, 24);
            this.buttonReadStatus.TabIndex = 7;
            this.buttonReadStatus.Text = "Status";
            this.buttonReadStatus.UseVisualStyleBackColor = true;
            this.buttonReadStatus.Visible = false;
            this.buttonReadStatus.Click += new System.EventHandler(this.ButtonReadStatus_Click);
            // 
            // checkBoxAutoFlash
            // 
            this.checkBoxAutoFlash.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.checkBoxAutoFlash.Location = new System.Drawing.Point(13, 19);
            this.checkBoxAutoFlash.Name = "checkBoxAutoFlash";
            this.checkBoxAutoFlash.Size = new System.Drawing.Size(141, 33);
            this.checkBoxAutoFlash.TabIndex = 0;
            this.checkBoxAutoFlash.Text = "Automatic Flash Mode";
            this.checkBoxAutoFlash.UseVisualStyleBackColor = true;
            this.checkBoxAutoFlash.CheckedChanged += new System.EventHandler(this.checkBoxAutoFlash_CheckedChanged);
            // 
            // treeViewDeviceECGs
            // 
            this.treeViewDeviceECGs.AllowDrop = true;
            this.treeViewDeviceECGs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewDeviceECGs.HideSelection = false;
            this.treeViewDeviceECGs.ImageIndex = 0;
            this.treeViewDeviceECGs.ImageList = this.imageListTreeView;
            this.treeViewDeviceECGs.Location = new System.Drawing.Point(609, 4);
            this.treeViewDeviceECGs.Name = "treeViewDeviceECGs";
            this.treeViewDeviceECGs.SelectedImageIndex = 0;
            this.treeViewDeviceECGs.Size = new System.Drawing.Size(160, 350);
            this.treeViewDeviceECGs.TabIndex = 2;
            this.treeViewDeviceECGs.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.TreeViewDeviceECGs_AfterSelect);
            this.treeViewDeviceECGs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewDeviceECGs_MouseDown);
            // 
            // dataGridView
            // 
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this.dataGridView.Location = new System.Drawing.Point(2, 21);
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.Size = new System.Drawing.Size(602, 333);
            this.dataGridView.TabIndex = 1;
            this.dataGridView.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellEndEdit);
            this.dataGridView.CellToolTipTextNeeded += new System.Windows.Forms.DataGridViewCellToolTipTextNeededEventHandler(this.dataGridView_CellToolTipTextNeeded);
            this.dataGridView.DataError += new System.Windows.Forms.DataGridViewDataErrorEventHandler(this.dataGridView_DataError);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            this.dataGridView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.dataGridView_MouseDown);
            // 
            // CommisioningView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.MinimumSize = new System.Drawing.Size(1004, 460);
            this.Name = "CommisioningView";
            this.Size = new System.Drawing.Size(1004, 460);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TreeView treeViewGroups;
        private System.Windows.Forms.TreeView treeViewDeviceECGs;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox checkBoxAutoFlash;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ImageList imageListTreeView;
        private System.Windows.Forms.Button buttonCommissioning;
        private System.Windows.Forms.Button buttonReadStatus;
        private System.Windows.Forms.Button buttonSync;
        private System.Windows.Forms.Button buttonAddDummy;
        private System.Windows.Forms.Label labelHint;
        private System.Windows.Forms.Label labelDatagridTitle;
        private BRATAZO.Dalie64PlugIn.Comissioning.KeyCtrlDataGridView dataGridView;

    }
}
#pragma warning restore 1591
