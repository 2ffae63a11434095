/*
 * Dialog that shows a queue message's text as raw text, as Base64-decoded UTF-8 or ASCII text, or
 * as a hex dump, chosen by radio buttons. Each handler re-decodes Controller.Model.MessageText and
 * swaps between the text box and the hex box.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Be.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class QueueMessageViewForm : Form
    {
        public QueueMessageViewForm(QueueMessageViewController controller)
        {
            InitializeComponent();

            Controller = controller;

            Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
            hexBox.Font = new System.Drawing.Font("Consolas", 10.25f);
        }

        private QueueMessageViewController Controller { get; set; }

        private void ShowHexViewer(bool show)
        {
            hexBox.Visible = show;
            messageTextBox.Visible = !show;
        }

        private void MessageViewForm_Load(object sender, EventArgs e)
        {
            // The designer checks the None button before attaching its handler, so the initial
            // text is filled here.
            encodingNoneRadioButton_CheckedChanged(null, null);
        }

        private void messageTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Matches Ctrl+A exactly; with Shift or Alt also held the key passes through.
            if (e.KeyData == (Keys.A | Keys.Control))
            {
                messageTextBox.SelectAll();
                e.Handled = true;
            }
        }

        #region Encoding events

        private void encodingUtf8RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShowHexViewer(false);
            try
            {
                // For example, "SGk=" decodes to bytes 0x48 0x69 and shows "Hi". Text that is not
                // valid Base64 goes through ASCII bytes instead, turning non-ASCII characters into
                // '?'.
                messageTextBox.Text = Encoding.UTF8.GetString(Convert.FromBase64String(Controller.Model.MessageText));
            }
            catch (Exception)
            {
                messageTextBox.Text = Encoding.UTF8.GetString(Encoding.ASCII.GetBytes(Controller.Model.MessageText));
            }
        }

        private void encodingBase64RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShowHexViewer(false);
            try
            {
                // Decoded bytes at or above 0x80 become '?' under ASCII; invalid Base64 shows the
                // raw text.
                messageTextBox.Text = Encoding.ASCII.GetString(Convert.FromBase64String(Controller.Model.MessageText));
            }
            catch (Exception)
            {
                messageTextBox.Text = Controller.Model.MessageText;
            }
        }

        private void encodingNoneRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShowHexViewer(false);
            messageTextBox.Text = Controller.Model.MessageText;
        }

        private void hexRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            ShowHexViewer(true);

            byte[] bytes;
            try
            {
                // Valid Base64 shows the decoded bytes; anything else shows the text's ASCII
                // bytes.
                bytes = Convert.FromBase64String(Controller.Model.MessageText);
            }
            catch (Exception)
            {
                bytes = Encoding.ASCII.GetBytes(Controller.Model.MessageText);
            }
            hexBox.ByteProvider = new DynamicByteProvider(bytes);
        }

        #endregion
    }
}
