/*
 * Modal options form that loads four settings from the shared Configuration instance into its
 * controls and writes them back and serializes them only when OK is clicked. The data path can be
 * typed or picked in a folder browser opened by the button or by double-clicking the text box.
 * Captions come from localized texts with English defaults.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BRATAZO.Dalie64PlugIn
{
    public class OptionsDialog : System.Windows.Forms.Form
    {
        #region === Klasse OptionsDialog ==========================================================

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.Label labelDataPath;
        private System.Windows.Forms.TextBox textBoxDataPath;
        private System.Windows.Forms.Button buttonSelectDataPath;
        private System.Windows.Forms.CheckBox checkBoxMode;
        private System.Windows.Forms.CheckBox checkBoxDummy;
        private System.Windows.Forms.CheckBox checkBoxhideECG;



        /// <summary>
        /// InitializeComponent must run first, because the controls filled below are created there.
        /// </summary>
        public OptionsDialog()
        {
            InitializeComponent();
            textBoxDataPath.Text = Configuration.Instance.DataPath;
            checkBoxMode.Checked = Configuration.Instance.ExtendedMode;
            checkBoxDummy.Checked = Configuration.Instance.UseDummy;
            checkBoxhideECG.Checked = Configuration.Instance.HideECG;
            // Control Texts
            this.Text = Bratazo.LocalizedText.Get("OPTIONDIALOG_TITLE", "Options");
            // These localized captions replace the designer texts, so caption changes belong here
            // and not in InitializeComponent.
            labelDataPath.Text = Bratazo.LocalizedText.Get("OPTIONS_DATAPATH_LABEL", "Store Path");
            checkBoxMode.Text = Bratazo.LocalizedText.Get("OPTIONS_CHECKBOXMODE_TEXT", "Extended");
            checkBoxDummy.Text = Bratazo.LocalizedText.Get("OPTIONS_CHECKBOXDUMMY_TEXT", "Use Dummy ECGs");
            checkBoxhideECG.Text = Bratazo.LocalizedText.Get("OPTIONS_CHECKBOXHIDEECG_TEXT", "Hide not used ECGs");
            buttonOK.Text = Bratazo.LocalizedText.Get("BUTTON_OK", "OK");
            buttonCancel.Text = Bratazo.LocalizedText.Get("BUTTON_CANCEL", "Cancel");
        }

        /// <summary>
        /// OK carries DialogResult.OK, so the form closes after this handler; Cancel has no
        /// handler, and edits made before it are discarded.
        /// </summary>
        private void ButtonOK_Click(object sender, System.EventArgs e)
        {
            Configuration.Instance.DataPath = textBoxDataPath.Text;
            Configuration.Instance.ExtendedMode = checkBoxMode.Checked;
            Configuration.Instance.UseDummy = checkBoxDummy.Checked;
            Configuration.Instance.HideECG = checkBoxhideECG.Checked;            
            // All four values are saved in one call after every field is set.
            Configuration.Instance.Serialize();
        }

        private void TextBoxDataPath_DoubleClick(object sender, System.EventArgs e)
        {
            SelectDataPath();
        }

        private void buttonSelectDataPath_Click(object sender, System.EventArgs e)
        {
            SelectDataPath();
        }

        /// <summary>
        /// The browser opens at the stored path, not at the current text box contents, and a choice
        /// only updates the text box; Configuration changes only when OK is clicked.
        /// </summary>
        private void SelectDataPath()
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.SelectedPath = Configuration.Instance.DataPath;
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK && dialog.SelectedPath != null)
                {
                    textBoxDataPath.Text = dialog.SelectedPath;
                }
            }
        }


        #region === InitializeComponent() und Hilfsmethoden ==========================================
        #region --- Component Designer generated code ----------------------------------------------  
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is disposed only during explicit disposal and only if it was created.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.labelDataPath = new System.Windows.Forms.Label();
            this.textBoxDataPath = new System.Windows.Forms.TextBox();
            this.buttonSelectDataPath = new System.Windows.Forms.Button();
            this.checkBoxMode = new System.Windows.Forms.CheckBox();
            this.checkBoxDummy = new System.Windows.Forms.CheckBox();
            this.checkBoxhideECG = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(487, 129);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.Location = new System.Drawing.Point(406, 129);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(75, 23);
            this.buttonOK.TabIndex = 1;
            this.buttonOK.Text = "OK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.ButtonOK_Click);
            // 
            // labelDataPath
            // 
            this.labelDataPath.Location = new System.Drawing.Point(12, 9);
            this.labelDataPath.Name = "labelDataPath";
            this.labelDataPath.Size = new System.Drawing.Size(123, 18);
            this.labelDataPath.TabIndex = 2;
            this.labelDataPath.Text = "Data Path";
            // 
            // textBoxDataPath
            // 
            this.textBoxDataPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDataPath.Location = new System.Drawing.Point(141, 6);
            this.textBoxDataPath.Name = "textBoxDataPath";
            this.textBoxDataPath.Size = new System.Drawing.Size(387, 20);
            this.textBoxDataPath.TabIndex = 3;
            this.textBoxDataPath.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.textBoxDataPath.DoubleClick += new System.EventHandler(this.TextBoxDataPath_DoubleClick);
            // 
            // buttonSelectDataPath
            // 
            this.buttonSelectDataPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSelectDataPath.Location = new System.Drawing.Point(534, 5);
            this.buttonSelectDataPath.Name = "buttonSelectDataPath";
            this.buttonSelectDataPath.Size = new System.Drawing.Size(28, 22);
            this.buttonSelectDataPath.TabIndex = 4;
            this.buttonSelectDataPath.Text = "...";
            this.buttonSelectDataPath.UseVisualStyleBackColor = true;
            this.buttonSelectDataPath.Click += new System.EventHandler(this.buttonSelectDataPath_Click);
            // 
            // checkBoxMode
            // 
            this.checkBoxMode.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxMode.Location = new System.Drawing.Point(11, 32);
            this.checkBoxMode.Name = "checkBoxMode";
            this.checkBoxMode.Size = new System.Drawing.Size(277, 24);
            this.checkBoxMode.TabIndex = 6;
            this.checkBoxMode.Text = "Extended";
            this.checkBoxMode.UseVisualStyleBackColor = true;
            // 
            // checkBoxDummy
            // 
            this.checkBoxDummy.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxDummy.Location = new System.Drawing.Point(11, 62);
            this.checkBoxDummy.Name = "checkBoxDummy";
            this.checkBoxDummy.Size = new System.Drawing.Size(277, 24);
            this.checkBoxDummy.TabIndex = 7;
            this.checkBoxDummy.Text = "checkBoxDummy";
            this.checkBoxDummy.UseVisualStyleBackColor = true;
            // 
            // checkBoxhideECG
            // 
            this.checkBoxhideECG.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.checkBoxhideECG.Location = new System.Drawing.Point(11, 92);
            this.checkBoxhideECG.Name = "checkBoxhideECG";
            this.checkBoxhideECG.Size = new System.Drawing.Size(277, 24);
            this.checkBoxhideECG.TabIndex = 8;
            this.checkBoxhideECG.Text = "checkBoxhideECG";
            this.checkBoxhideECG.UseVisualStyleBackColor = true;
            // 
            // OptionsDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(574, 164);
            this.Controls.Add(this.checkBoxhideECG);
            this.Controls.Add(this.checkBoxDummy);
            this.Controls.Add(this.checkBoxMode);
            this.Controls.Add(this.buttonSelectDataPath);
            this.Controls.Add(this.textBoxDataPath);
            this.Controls.Add(this.labelDataPath);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "OptionsDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Options";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

  
        #endregion

        #endregion ===================================================================================
    }

}
