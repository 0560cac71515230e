using System;
using System.Reflection;
using System.Windows.Forms;


namespace BRATAZO.Dalie64PlugIn
{
    public partial class AboutBox : Form
    {
        public AboutBox()
        {
            InitializeComponent();
            Assembly assy = Assembly.GetExecutingAssembly();

            // The version comes from the assembly name, so it is always filled in, unlike the
            // attribute-based labels below.
            this.labelVersion.Text = "Version: " + assy.GetName().Version.ToString();

            object[] attributes;

            attributes = assy.GetCustomAttributes(typeof(AssemblyCompanyAttribute), true);
            // When an attribute is absent, the designer text such as "Company" stays on screen.
            if (attributes != null && attributes.Length > 0)
            {
                labelCompany.Text = ((AssemblyCompanyAttribute)attributes[0]).Company;
            }

            attributes = assy.GetCustomAttributes(typeof(AssemblyTitleAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                this.labelName.Text = ((AssemblyTitleAttribute)attributes[0]).Title;
                // The title is used twice: as the name label and as the window caption.
                this.Text = ((AssemblyTitleAttribute)attributes[0]).Title;
            }
            attributes = assy.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), true);
            if (attributes != null && attributes.Length > 0)
            {
                this.labelCopyRight.Text = "Copyright: " + ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        private void ButtonOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
