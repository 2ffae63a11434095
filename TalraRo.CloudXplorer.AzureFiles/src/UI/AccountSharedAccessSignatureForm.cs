/*
 * Lets the user choose start and expiry times, permissions, resource kinds, protocol, API version
 * and an IP range for an account shared access signature, and shows the resulting token. Each
 * control's change handler copies its value into the controller's model. The model then raises
 * PropertyChanged, and the handler subscribed in Load asks the controller for a fresh signature
 * and puts it in the read-only text box. Load must subscribe before it ticks the default
 * checkboxes, because those ticks are what produce the first signature.
 */
using System;
using System.Net;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class AccountSharedAccessSignatureForm : Form
    {
        public AccountSharedAccessSignatureForm(AccountItem item)
        {
            this.InitializeComponent();
            FormHelper.Init(this);

            // The controller, and the model that every handler writes to, is created before the
            // form is shown, so Load and all change handlers can rely on it being present.
            this.Controller = new AccountSharedAccessSignatureController(item);
        }

        private void AccountSharedAccessSignatureForm_Load(object sender, EventArgs e)
        {
            // These assignments fire the selection handlers and set the model, but no signature is
            // built yet because PropertyChanged has no subscriber at this point.
            this.protocolComboBox.SelectedIndex = 0;
            this.apiVersionComboBox.SelectedIndex = 0;

            // This works out to local now plus one day, e.g. opening the form at 10:00 gives an
            // expiry of 10:00 tomorrow.
            this.expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddDays(1);

            this.Controller.Model.PropertyChanged += (s, ee) =>
            {
                // The wait cursor is set and DoEvents lets it appear before CreateSignature runs.
                // Any exception leaves an empty box rather than a stale signature, and finally
                // always restores the normal cursor.
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                try
                {
                    this.signatureTextBox.Text = this.Controller.CreateSignature();
                }
                catch (Exception)
                {
                    this.signatureTextBox.Text = String.Empty;
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            };

            // Turning these from false to true goes through the CheckedChanged handlers into the
            // model, which now has a subscriber, so this yields the first signature: read and list
            // on all three resource kinds.
            this.readCheckBox.Checked = this.listCheckBox.Checked = true;

            this.fileResourceCheckBox.Checked = this.shareResourceCheckBox.Checked = this.serviceResourceCheckBox.Checked = true;
        }

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            // An unchecked picker means no start time, so the model gets null instead of whatever
            // date the picker still shows.
            if (!this.startDateTimePicker.Checked)
            {
                this.Controller.Model.StartTime = null;
            }
            else
            {
                this.Controller.Model.StartTime = this.startDateTimePicker.Value;
            }
        }

        private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ExpiryTime = this.expiryDateTimePicker.Value;
        }

        private void addCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.AddAccess = this.addCheckBox.Checked;
        }

        private void readCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ReadAccess = this.readCheckBox.Checked;
        }

        private void writeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.WriteAccess = this.writeCheckBox.Checked;
        }

        private void deleteCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.DeleteAccess = this.deleteCheckBox.Checked;
        }

        private void listCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ListAccess = this.listCheckBox.Checked;
        }

        private void createCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.CreateAccess = this.createCheckBox.Checked;
        }

        private void apiVersionComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The first entry maps to null, leaving the API version unset in the model; any other
            // entry is passed on as its own text.
            if (this.apiVersionComboBox.SelectedIndex == 0)
            {
                this.Controller.Model.ApiVersion = null;
            }
            else
            {
                this.Controller.Model.ApiVersion = (string) this.apiVersionComboBox.SelectedItem;
            }
        }

        private void ipRangeFromTextBox_TextChanged(object sender, EventArgs e)
        {
            IPAddress ip;
            var text = this.ipRangeFromTextBox.Text.Trim();

            if (!String.IsNullOrEmpty(text) && IPAddress.TryParse(text, out ip))
            {
                this.errorProvider.SetError(this.ipRangeToTextBox, null);
                this.Controller.Model.IpAddressFrom = ip.ToString();
            }
            else
            {
                this.Controller.Model.IpAddressFrom = null;
                this.errorProvider.SetError(this.ipRangeToTextBox, Properties.Error.InvalidIpAddress);
            }
        }

        private void ipRangeToTextBox_TextChanged(object sender, EventArgs e)
        {
            IPAddress ip;
            var text = this.ipRangeToTextBox.Text.Trim();

            if (!String.IsNullOrEmpty(text) && IPAddress.TryParse(text, out ip))
            {
                this.errorProvider.SetError(this.ipRangeToTextBox, null);
                this.Controller.Model.IpAddressTo = ip.ToString();
            }
            else
            {
                this.Controller.Model.IpAddressTo = null;
                this.errorProvider.SetError(this.ipRangeToTextBox, Properties.Error.InvalidIpAddress);
            }
        }

        private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 allows any protocol; every other index makes the signature HTTPS only.
            if (this.protocolComboBox.SelectedIndex == 0)
            {
                this.Controller.Model.IsHttpsOnly = false;
            }
            else
            {
                this.Controller.Model.IsHttpsOnly = true;
            }
        }

        private void fileResourceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ObjectResource = this.fileResourceCheckBox.Checked;
        }

        private void shareResourceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ContainerResource = this.shareResourceCheckBox.Checked;
        }

        private void serviceResourceCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ServiceResource = this.serviceResourceCheckBox.Checked;
        }

        private void copyClipboardButton_Click(object sender, EventArgs e)
        {
            try
            {
                // Clipboard.SetText throws on an empty string, which is what the box holds after a
                // failed CreateSignature, and can also fail while another process holds the
                // clipboard; both cases are swallowed.
                Clipboard.SetText(this.signatureTextBox.Text);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void signatureTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects the whole signature and is marked handled so the text box does
            // nothing more with it; every other key is reset to unhandled and gets default
            // processing.
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.A | Keys.Control:
                    signatureTextBox.SelectAll();
                    return;
            }

            e.Handled = false;
        }
    }
}
