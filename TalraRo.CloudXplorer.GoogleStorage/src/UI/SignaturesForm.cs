/*
 * Dialog that regenerates the URL text whenever the protocol, verb, expiry checkbox or expiry date
 * or time changes. Each handler calls BuildSignatures, which reads the controls and asks
 * SignaturesController for the joined URLs. The copy button puts the text on the clipboard and
 * reports any failure in an error dialog.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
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
            // Expiry joins the date part of the date picker with the time of day from the time
            // picker, read as local time and converted to UTC; for example, 14:30 local in a UTC+2
            // zone becomes 12:30 UTC. An unchecked box passes null, so plain URIs are produced.
            return Controller.CreateSignatures(
                httpRadioButton.Checked ? "http" : "https",
                (string)verbComboBox.SelectedItem, 
                expiryCheckBox.Checked ? 
                    (DateTime?)expiryDatePicker.Value.Date.Add(expiryTimePicker.Value.TimeOfDay).ToUniversalTime() : 
                    null);
        }

        private void SignaturesForm_Load(object sender, EventArgs e)
        {
            // Selecting the first verb fires SelectedIndexChanged, so the text box is filled as
            // soon as the form loads; each change to the time picker below rebuilds the text
            // again.
            verbComboBox.SelectedIndex = 0;
            expiryTimePicker.Value = DateTime.Now.Date;
            expiryTimePicker.Value = DateTime.Now.AddHours(1);
        }

        private void expiryDatePicker_ValueChanged(object sender, EventArgs e)
        {
            this.urlTextBox.Text = BuildSignatures();
        }

        private void expiryTimePicker_ValueChanged(object sender, EventArgs e)
        {
            this.urlTextBox.Text = BuildSignatures();
        }

        private void expiryCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The pickers are usable only while expiry is switched on.
            expiryTimePicker.Enabled = expiryDatePicker.Enabled = this.expiryCheckBox.Checked;
            this.urlTextBox.Text = BuildSignatures();
        }

        private void httpRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.urlTextBox.Text = BuildSignatures();
        }

        /// <summary>
        /// Switching protocol raises CheckedChanged on both radio buttons, so the text is rebuilt
        /// twice with the same result.
        /// </summary>
        private void httpsRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            this.urlTextBox.Text = BuildSignatures();
        }

        private void copyClipboardButton_Click(object sender, EventArgs e)
        {
            try
            {
                Clipboard.SetText(urlTextBox.Text);
            }
            catch (Exception x)
            {
                // Shows the inner exception's message when there is one, otherwise the exception's
                // own message.
                TaskDialogMessageBox.Show(this,
                    string.Format(CultureInfo.CurrentCulture,
                        Error.CannotCopyToClipboard, (x.InnerException ?? x).Message),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
            }
        }

        private void verbComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.urlTextBox.Text = BuildSignatures();
        }
    }
}
