/*
 * Builds a modal prompt with a label, a text box limited to 30 typed characters and localized OK
 * and Cancel buttons. It shows the prompt, copies the text back into value, disposes the form and
 * returns the dialog result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using Bratazo;

namespace BRATAZO.Dalie64PlugIn
{
    public class InputBox
    {
        public static DialogResult Show(string title, string promptText, ref string value)
        {
            Form form = new Form();
            Label label = new Label();
            TextBox textBox = new TextBox();
            Button buttonOk = new Button();
            Button buttonCancel = new Button();

            form.Text = title;
            label.Text = promptText;
            textBox.Text = value;
            textBox.MaxLength = 30;

            buttonOk.Text = LocalizedText.Get("BUTTON_OK", "OK");
            buttonCancel.Text = LocalizedText.Get("BUTTON_CANCEL", "CANCEL");
            buttonOk.DialogResult = DialogResult.OK;
            buttonCancel.DialogResult = DialogResult.Cancel;

            label.SetBounds(9, 20, 372, 13);
            textBox.SetBounds(13, 42, 372, 20);
            buttonOk.SetBounds(228, 72, 75, 23);
            buttonCancel.SetBounds(309, 72, 75, 23);

            label.AutoSize = true;
            textBox.Anchor |= AnchorStyles.Right;
            buttonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            form.ClientSize = new Size(396, 107);
            form.Controls.AddRange(new Control[] { label, textBox, buttonOk, buttonCancel });
            // The label is AutoSize, so its Right is final only after it is added. Width becomes
            // the larger of 300 and label.Right + 10.
            form.ClientSize = new Size(Math.Max(300, label.Right + 10), form.ClientSize.Height);
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.StartPosition = FormStartPosition.CenterScreen;
            form.MinimizeBox = false;
            form.MaximizeBox = false;
            // Enter triggers OK and Esc triggers Cancel.
            form.AcceptButton = buttonOk;
            form.CancelButton = buttonCancel;

            DialogResult dialogResult = form.ShowDialog();
            // Runs for both OK and Cancel, so value changes even when cancelled and callers must
            // check the result.
            value = textBox.Text;
            form.Dispose();
            return dialogResult;
        }
    }
}
