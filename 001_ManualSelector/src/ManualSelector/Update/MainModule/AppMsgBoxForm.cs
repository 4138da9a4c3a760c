/*
 * Builds a fixed dialog in code, with the application name as its title, a word-wrapped message
 * and a single OK button below the message. The form grows or shrinks to fit its two controls, and
 * the OK button or Enter closes it with DialogResult.OK when it is shown with ShowDialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ManualSelector.Update.MainModule.Properties;

namespace ManualSelector.Update.MainModule
{
    /// <summary>
    /// Message dialog with an OK button.
    /// </summary>
    public class AppMsgBoxForm : Form
    {
        private Label labelMessage = new Label();
        private Button buttonOK = new Button();

        public AppMsgBoxForm(string message)
        {
            this.Text = Resources.AppName;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Padding = new Padding(12);

            labelMessage.Text = message;
            // Sized from the wrapped text, as a Label with AutoSize does not wrap under Mono.
            labelMessage.Size = TextRenderer.MeasureText(message, labelMessage.Font, new Size(400, 0), TextFormatFlags.WordBreak);
            labelMessage.Location = new Point(12, 12);

            buttonOK.Text = Resources.OK;
            buttonOK.DialogResult = DialogResult.OK;
            // The label size is measured before this line, so its Bottom is known here; a measured
            // height of 40 gives Bottom 12 + 40 = 52, which puts the button at y = 64.
            buttonOK.Location = new Point(12, labelMessage.Bottom + 12);
            // Makes Enter press OK.
            this.AcceptButton = buttonOK;

            this.Controls.Add(labelMessage);
            this.Controls.Add(buttonOK);
        }
    }
}
