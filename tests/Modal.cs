using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BRATAZO.Dalie64PlugIn;

namespace Tests
{
    /// <summary>
    /// Answers the modal boxes a call opens, as a user would: message boxes with the given
    /// result, file dialogs with the given file name, an input box with the given text (OK, or
    /// CANCEL when that is the result), any other dialog of the plug-in through other. Shown texts
    /// are kept in Seen.
    /// </summary>
    public sealed class Modal : IDisposable
    {
        private readonly Timer _timer = new Timer { Interval = 100 };
        public readonly List<string> Seen = new List<string>();

        public Modal(DialogResult answer = DialogResult.Yes, string fileName = null, string text = null, Action<Form> other = null)
        {
            _timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        Seen.Add(form.Text + ": " + form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                        form.DialogResult = answer;
                    }
                    else if (form.GetType().Name == "DialogForm" && fileName != null)
                    {
                        Seen.Add(form.Text);
                        All(form).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = fileName;
                        ((IButtonControl)form.AcceptButton).PerformClick();
                    }
                    else if (form.GetType() == typeof(Form) && form.AcceptButton != null && text != null)
                    {
                        All(form).OfType<TextBox>().First().Text = text;
                        ((IButtonControl)(answer == DialogResult.Cancel ? form.CancelButton : form.AcceptButton)).PerformClick();
                    }
                    else if (other != null && form.Modal && form.Visible && form.GetType().Namespace == "BRATAZO.Dalie64PlugIn" && !(form is MainDialog))
                    {
                        other(form);
                    }
                }
            };
            _timer.Start();
        }

        public static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
