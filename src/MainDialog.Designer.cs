namespace BRATAZO.Dalie64PlugIn
{
    partial class MainDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menuStrip = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorFile = new System.Windows.Forms.ToolStripSeparator();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.parameterViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commisioningViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.scenesViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.effectsViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorTools = new System.Windows.Forms.ToolStripSeparator();
            this.optionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.aboutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip = new System.Windows.Forms.ToolStrip();
            this.toolStripDeviceAddress = new BRATAZO.Dalie64PlugIn.ToolStripDeviceAddress();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripStatusLabel = new System.Windows.Forms.ToolStripStatusLabel();
            this.panelContent = new System.Windows.Forms.Panel();
            this.parameterView = new BRATAZO.Dalie64PlugIn.Parameter.ParameterView();
            this.commisioningView = new BRATAZO.Dalie64PlugIn.Commisioning.CommisioningView();
            this.scenesView = new BRATAZO.Dalie64PlugIn.Scenes.ScenesView();
            this.effectsView = new BRATAZO.Dalie64PlugIn.Effects.EffectsView();
            this.menuStrip.SuspendLayout();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.viewToolStripMenuItem,
            this.toolsToolStripMenuItem,
            this.helpToolStripMenuItem});
            this.menuStrip.Location = new System.Drawing.Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new System.Drawing.Size(860, 24);
            this.menuStrip.TabIndex = 0;
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.exitToolStripMenuItem});
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(37, 20);
            this.fileToolStripMenuItem.Text = "&File";
            // 
            // toolStripSeparatorFile
            // 
            this.toolStripSeparatorFile.Name = "toolStripSeparatorFile";
            this.toolStripSeparatorFile.Size = new System.Drawing.Size(149, 6);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            this.exitToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.exitToolStripMenuItem.Text = "&Close";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.ExitToolStripMenuItem_Click);
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.parameterViewToolStripMenuItem,
            this.commisioningViewToolStripMenuItem,
            this.scenesViewToolStripMenuItem,
            this.effectsViewToolStripMenuItem});
            this.viewToolStripMenuItem.Name = "viewToolStripMenuItem";
            this.viewToolStripMenuItem.Size = new System.Drawing.Size(44, 20);
            this.viewToolStripMenuItem.Text = "&View";
            // 
            // parameterViewToolStripMenuItem
            // 
            this.parameterViewToolStripMenuItem.Name = "parameterViewToolStripMenuItem";
            this.parameterViewToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.parameterViewToolStripMenuItem.Text = "&Parameter";
            this.parameterViewToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // commisioningViewToolStripMenuItem
            // 
            this.commisioningViewToolStripMenuItem.Name = "commisioningViewToolStripMenuItem";
            this.commisioningViewToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.commisioningViewToolStripMenuItem.Text = "&Commissioning";
            this.commisioningViewToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // scenesViewToolStripMenuItem
            // 
            this.scenesViewToolStripMenuItem.Name = "scenesViewToolStripMenuItem";
            this.scenesViewToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.scenesViewToolStripMenuItem.Text = "&Scenes";
            this.scenesViewToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // effectsViewToolStripMenuItem
            // 
            this.effectsViewToolStripMenuItem.Name = "effectsViewToolStripMenuItem";
            this.effectsViewToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.effectsViewToolStripMenuItem.Text = "&Effects";
            this.effectsViewToolStripMenuItem.Click += new System.EventHandler(this.ViewToolStripMenuItem_Click);
            // 
            // toolsToolStripMenuItem
            // 
            this.toolsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsToolStripMenuItem});
            this.toolsToolStripMenuItem.Name = "toolsToolStripMenuItem";
            this.toolsToolStripMenuItem.Size = new System.Drawing.Size(48, 20);
            this.toolsToolStripMenuItem.Text = "&Tools";
            // 
            // toolStripSeparatorTools
            // 
            this.toolStripSeparatorTools.Name = "toolStripSeparatorTools";
            this.toolStripSeparatorTools.Size = new System.Drawing.Size(149, 6);
            // 
            // optionsToolStripMenuItem
            // 
            this.optionsToolStripMenuItem.Name = "optionsToolStripMenuItem";
            this.optionsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.optionsToolStripMenuItem.Text = "&Options...";
            this.optionsToolStripMenuItem.Click += new System.EventHandler(this.OptionsToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.aboutToolStripMenuItem});
            this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
            this.helpToolStripMenuItem.Size = new System.Drawing.Size(24, 20);
            this.helpToolStripMenuItem.Text = "&?";
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Name = "aboutToolStripMenuItem";
            this.aboutToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.aboutToolStripMenuItem.Text = "&About...";
            this.aboutToolStripMenuItem.Click += new System.EventHandler(this.AboutToolStripMenuItem_Click);
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDeviceAddress});
            this.toolStrip.Location = new System.Drawing.Point(0, 24);
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size(860, 30);
            this.toolStrip.TabIndex = 1;
            // 
            // toolStripDeviceAddress
            // 
            this.toolStripDeviceAddress.Name = "toolStripDeviceAddress";
            this.toolStripDeviceAddress.Size = new System.Drawing.Size(260, 22);
            this.toolStripDeviceAddress.IPAdressChanged += new System.EventHandler(this.ToolStripDeviceAddress_IPAdressChanged);
            this.toolStripDeviceAddress.PortChanged += new System.EventHandler(this.ToolStripDeviceAddress_PortChanged);
            this.toolStripDeviceAddress.IPEnabledChanged += new System.EventHandler(this.ToolStripDeviceAddress_IPEnabledChanged);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar,
            this.toolStripStatusLabel});
            this.statusStrip.Location = new System.Drawing.Point(0, 570);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(860, 22);
            this.statusStrip.TabIndex = 3;
            // 
            // toolStripProgressBar
            // 
            this.toolStripProgressBar.Name = "toolStripProgressBar";
            this.toolStripProgressBar.Size = new System.Drawing.Size(150, 16);
            // 
            // toolStripStatusLabel
            // 
            this.toolStripStatusLabel.Name = "toolStripStatusLabel";
            this.toolStripStatusLabel.Size = new System.Drawing.Size(0, 17);
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.parameterView);
            this.panelContent.Controls.Add(this.commisioningView);
            this.panelContent.Controls.Add(this.scenesView);
            this.panelContent.Controls.Add(this.effectsView);
            this.panelContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelContent.Location = new System.Drawing.Point(0, 54);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(860, 516);
            this.panelContent.TabIndex = 2;
            // 
            // parameterView
            // 
            this.parameterView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.parameterView.Location = new System.Drawing.Point(0, 0);
            this.parameterView.Name = "parameterView";
            this.parameterView.Size = new System.Drawing.Size(860, 516);
            this.parameterView.Visible = false;
            // 
            // commisioningView
            // 
            this.commisioningView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commisioningView.Location = new System.Drawing.Point(0, 0);
            this.commisioningView.Name = "commisioningView";
            this.commisioningView.Size = new System.Drawing.Size(860, 516);
            this.commisioningView.Visible = false;
            // 
            // scenesView
            // 
            this.scenesView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scenesView.Location = new System.Drawing.Point(0, 0);
            this.scenesView.Name = "scenesView";
            this.scenesView.Size = new System.Drawing.Size(860, 516);
            this.scenesView.Visible = false;
            // 
            // effectsView
            // 
            this.effectsView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.effectsView.Location = new System.Drawing.Point(0, 0);
            this.effectsView.Name = "effectsView";
            this.effectsView.Size = new System.Drawing.Size(860, 516);
            this.effectsView.Visible = false;
            // 
            // MainDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(860, 592);
            this.Controls.Add(this.panelContent);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(this.menuStrip);
            this.MainMenuStrip = this.menuStrip;
            this.MinimizeBox = false;
            this.Name = "MainDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DALI Control e64";
            this.Load += new System.EventHandler(this.MainDialog_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainDialog_FormClosed);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.toolStrip.ResumeLayout(false);
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.panelContent.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.MenuStrip menuStrip;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorFile;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem parameterViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem commisioningViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem scenesViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem effectsViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolsToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorTools;
        private System.Windows.Forms.ToolStripMenuItem optionsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem aboutToolStripMenuItem;
        private System.Windows.Forms.ToolStrip toolStrip;
        private BRATAZO.Dalie64PlugIn.ToolStripDeviceAddress toolStripDeviceAddress;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel;
        private System.Windows.Forms.Panel panelContent;
        private BRATAZO.Dalie64PlugIn.Parameter.ParameterView parameterView;
        private BRATAZO.Dalie64PlugIn.Commisioning.CommisioningView commisioningView;
        private BRATAZO.Dalie64PlugIn.Scenes.ScenesView scenesView;
        private BRATAZO.Dalie64PlugIn.Effects.EffectsView effectsView;
    }
}
