using System.ComponentModel;
namespace BRATAZO.Dalie64PlugIn
{
    partial class IPEndpointControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private IContainer components = null;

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
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxByte1 = new System.Windows.Forms.TextBox();
            this.textBoxByte2 = new System.Windows.Forms.TextBox();
            this.textBoxByte3 = new System.Windows.Forms.TextBox();
            this.textBoxByte4 = new System.Windows.Forms.TextBox();
            this.textBoxPort = new System.Windows.Forms.TextBox();
            this.panel = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label2.AutoSize = true;
            this.label2.BackColor = System.Drawing.Color.Transparent;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(47, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(11, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = ".";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.BackColor = System.Drawing.Color.White;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(72, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(12, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = ".";
            // 
            // textBoxByte1
            // 
            this.textBoxByte1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxByte1.Location = new System.Drawing.Point(3, 2);
            this.textBoxByte1.MaxLength = 3;
            this.textBoxByte1.Name = "textBoxByte1";
            this.textBoxByte1.Size = new System.Drawing.Size(20, 13);
            this.textBoxByte1.TabIndex = 0;
            this.textBoxByte1.Text = "000";
            this.textBoxByte1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxByte1.TextChanged += new System.EventHandler(this.TextBoxByte1_TextChanged);
            this.textBoxByte1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_KeyDown);
            // 
            // textBoxByte2
            // 
            this.textBoxByte2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxByte2.Location = new System.Drawing.Point(29, 2);
            this.textBoxByte2.MaxLength = 3;
            this.textBoxByte2.Name = "textBoxByte2";
            this.textBoxByte2.Size = new System.Drawing.Size(20, 13);
            this.textBoxByte2.TabIndex = 3;
            this.textBoxByte2.Text = "000";
            this.textBoxByte2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxByte2.TextChanged += new System.EventHandler(this.TextBoxByte2_TextChanged);
            this.textBoxByte2.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_KeyDown);
            // 
            // textBoxByte3
            // 
            this.textBoxByte3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxByte3.Location = new System.Drawing.Point(54, 2);
            this.textBoxByte3.MaxLength = 3;
            this.textBoxByte3.Name = "textBoxByte3";
            this.textBoxByte3.Size = new System.Drawing.Size(20, 13);
            this.textBoxByte3.TabIndex = 4;
            this.textBoxByte3.Text = "000";
            this.textBoxByte3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxByte3.TextChanged += new System.EventHandler(this.TextBoxByte3_TextChanged);
            this.textBoxByte3.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_KeyDown);
            // 
            // textBoxByte4
            // 
            this.textBoxByte4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxByte4.Location = new System.Drawing.Point(79, 2);
            this.textBoxByte4.MaxLength = 3;
            this.textBoxByte4.Name = "textBoxByte4";
            this.textBoxByte4.Size = new System.Drawing.Size(20, 13);
            this.textBoxByte4.TabIndex = 5;
            this.textBoxByte4.Text = "000";
            this.textBoxByte4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.textBoxByte4.TextChanged += new System.EventHandler(this.TextBoxByte4_TextChanged);
            this.textBoxByte4.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_KeyDown);
            // 
            // textBoxPort
            // 
            this.textBoxPort.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxPort.Location = new System.Drawing.Point(106, 2);
            this.textBoxPort.MaxLength = 6;
            this.textBoxPort.Name = "textBoxPort";
            this.textBoxPort.Size = new System.Drawing.Size(30, 13);
            this.textBoxPort.TabIndex = 6;
            this.textBoxPort.Text = "0000";
            this.textBoxPort.TextChanged += new System.EventHandler(this.TextBoxPort_TextChanged);
            this.textBoxPort.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TextBox_KeyDown);
            // 
            // panel
            // 
            this.panel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel.Controls.Add(this.textBoxPort);
            this.panel.Controls.Add(this.label4);
            this.panel.Controls.Add(this.textBoxByte2);
            this.panel.Controls.Add(this.textBoxByte1);
            this.panel.Controls.Add(this.textBoxByte3);
            this.panel.Controls.Add(this.textBoxByte4);
            this.panel.Controls.Add(this.label2);
            this.panel.Controls.Add(this.label3);
            this.panel.Controls.Add(this.label1);
            this.panel.Location = new System.Drawing.Point(3, 0);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(140, 19);
            this.panel.TabIndex = 7;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.BackColor = System.Drawing.Color.White;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label4.Location = new System.Drawing.Point(98, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(12, 16);
            this.label4.TabIndex = 8;
            this.label4.Text = ":";
            // 
            // label1
            // 
            this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top;
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(21, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(12, 16);
            this.label1.TabIndex = 7;
            this.label1.Text = ".";
            // 
            // IPEndpointControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.panel);
            this.Name = "IPEndpointControl";
            this.Size = new System.Drawing.Size(150, 20);
            this.panel.ResumeLayout(false);
            this.panel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion



        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBoxByte1;
        private System.Windows.Forms.TextBox textBoxByte2;
        private System.Windows.Forms.TextBox textBoxByte3;
        private System.Windows.Forms.TextBox textBoxByte4;
        private System.Windows.Forms.TextBox textBoxPort;
        private System.Windows.Forms.Panel panel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;


    }
}
