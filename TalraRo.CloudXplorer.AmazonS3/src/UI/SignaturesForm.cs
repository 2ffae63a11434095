/*
 * Dialog that shows the URLs from SignaturesController for the items it was opened with,
 * rebuilding the text whenever the expiry check box, date, time or protocol choice changes, and
 * copying that text to the clipboard on request. An expiry is passed only while the check box is
 * checked.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal partial class SignaturesForm : Form
    {
        public SignaturesController Controller { get; private set; }

        public SignaturesForm(object[] items)
        {
            InitializeComponent();

            Controller = new SignaturesController(items);

            FormHelper.Init(this);
        }

        private string BuildSignatures()
        {
            DateTime? expiration = null;

            if (expiryCheckBox.Checked)
            {
                // Takes the calendar day from the date picker and the time of day from the time
                // picker, then converts that local time to UTC; a day chosen in the date picker
                // with 14:30 in the time picker becomes 14:30 local time on that day, expressed in
                // UTC.
                expiration = expiryDatePicker.Value.Date.Add(expiryTimePicker.Value.TimeOfDay).ToUniversalTime();
            }

            return Controller.CreateSignatures(httpRadioButton.Checked ? "http" : "https", expiration);
        }

        private void SignaturesForm_Load(object sender, EventArgs e)
        {
            // Each assignment that changes a picker's value raises its ValueChanged handler, which
            // rebuilds the URL text.
            expiryTimePicker.Value = DateTime.Now.Date;
            DateTime expiry = DateTime.Now.AddHours(1);
            expiryDatePicker.Value = expiry;
            expiryTimePicker.Value = expiry;
        }

        private void expiryDatePicker_ValueChanged(object sender, EventArgs e)
        {
            urlTextBox.Text = BuildSignatures();
        }

        private void expiryTimePicker_ValueChanged(object sender, EventArgs e)
        {
            urlTextBox.Text = BuildSignatures();
        }

        private void expiryCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            expiryTimePicker.Enabled = expiryDatePicker.Enabled = expiryCheckBox.Checked;
            urlTextBox.Text = BuildSignatures();
        }

        private void httpRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Switching protocol raises CheckedChanged on both radio buttons, so the text is
            // rebuilt once per handler.
            urlTextBox.Text = BuildSignatures();
        }

        private void httpsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            urlTextBox.Text = BuildSignatures();
        }

        private void copyClipboardButton_Click(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetText(urlTextBox.Text);
            }
            catch (Exception ex)
            {
                // The inner exception's message is shown when there is one, otherwise the
                // exception's own.
                TaskDialogMessageBox.Show(this,
                    string.Format(Properties.Error.CannotCopyToClipboard, (ex.InnerException ?? ex).Message),
                    Properties.Resources.CloudXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }
    }
}
