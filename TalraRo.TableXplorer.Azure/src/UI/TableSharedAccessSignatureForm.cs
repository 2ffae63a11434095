/*
 * Builds a table shared access signature from the dialog's controls. The constructor creates a
 * controller from the account, table and key range. The Load handler fills defaults, then
 * subscribes to the model's PropertyChanged so that each model change rebuilds the signature text.
 * Every control handler writes its value into Controller.Model. A chosen policy travels in
 * policyTextBox.Tag, and a change to that box's Text applies the policy and locks the fields it
 * fixes.
 */
using System;
using System.Net;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    partial class TableSharedAccessSignatureForm : DpiAwareForm
    {
        /*** Constructors ***/

        public TableSharedAccessSignatureForm(IStorageAccount account, string table,
            string startPartitionKey, string startRowKey, string endPartitionKey, string endRowKey)
        {
            InitializeComponent();

            // Set after InitializeComponent so the controls already exist; child controls without
            // their own font take this one.
            this.Font = System.Drawing.SystemFonts.DialogFont;

            // Every event handler writes to Controller.Model, so the controller must exist before
            // the form is shown and Load runs.
            this.Controller = new TableSharedAccessSignatureController(account, table,
                startPartitionKey, startRowKey, endPartitionKey, endRowKey);
        }

        /*** Properties ***/

        public TableSharedAccessSignatureController Controller { get; private set; }

        /*** Form methods ***/

        private void SharedAccessSignatureForm_Load(object sender, EventArgs e)
        {
            // Set defaults
            this.protocolComboBox.SelectedIndex = 0;
            // Same as local now plus one hour, e.g. 14:05 gives 15:05. The picker is still
            // unchecked here, so its ValueChanged writes a null ExpiryTime.
            this.expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);
            // These run before the PropertyChanged subscription below, so their TextChanged
            // handlers write the trimmed keys back into the model without building a signature.
            this.startPkTextBox.Text = this.Controller.Model.StartPartitionKey;
            this.startRkTextBox.Text = this.Controller.Model.StartRowKey;
            this.endPkTextBox.Text = this.Controller.Model.EndPartitionKey;
            this.endRkTextBox.Text = this.Controller.Model.EndRowKey;

            // Setup model event handlers
            this.Controller.Model.PropertyChanged += (s, ee) =>
            {
                // The wait cursor is set and pending messages are pumped so it is drawn before
                // CreateSignature runs.
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                try
                {

                    try
                    {
                        // On failure the box keeps the previous signature.
                        this.signatureTextBox.Text = this.Controller.CreateSignature();
                    }
                    catch (InvalidOperationException)
                    {
                        // Invalid start or end row keys.
                    }
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            };

            // Raise model events (and thus cause the shared access signature text to be set)
            this.expiryDateTimePicker.Checked = true;
            // Both assignments come after the subscription, so the model changes they cause reach
            // the handler above and fill in the first signature.
            this.readCheckBox.Checked = true;
        }

        /*** Event handlers ***/

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            // An unchecked picker means no start time, whatever date it shows.
            if (!this.startDateTimePicker.Checked)
                this.Controller.Model.StartTime = null;
            else
                this.Controller.Model.StartTime = this.startDateTimePicker.Value;
        }

        private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
        {
            if (!this.expiryDateTimePicker.Checked)
                this.Controller.Model.ExpiryTime = null;
            else
                this.Controller.Model.ExpiryTime = this.expiryDateTimePicker.Value;
        }

        private void readCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.ReadAccess = this.readCheckBox.Checked;
        }

        private void addCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.AddAccess = this.addCheckBox.Checked;
        }

        private void updateCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.UpdateAccess = this.updateCheckBox.Checked;
        }

        private void deleteCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.Controller.Model.DeleteAccess = this.deleteCheckBox.Checked;
        }

        private void policyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Reads Tag rather than Text, so callers must set Tag before Text, as the browse and
            // clear handlers do.
            var policy = this.policyTextBox.Tag as SharedAccessPolicy;
            this.Controller.Model.Policy = policy;

            // With no policy, every field becomes editable again but keeps the values a previous
            // policy put in it.
            if (policy == null)
            {
                this.startLabel.Enabled = this.startDateTimePicker.Enabled = true;
                this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = true;
                this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.addCheckBox.Enabled =
                    this.updateCheckBox.Enabled = this.deleteCheckBox.Enabled = true;
            }
            else
            {
                // Start time
                this.startLabel.Enabled = this.startDateTimePicker.Enabled = !policy.StartTime.HasValue;
                // Each field the policy sets is disabled and shown with the policy's value. For
                // example, a policy with only an expiry time locks the expiry picker and leaves
                // start time and permissions editable.
                this.startDateTimePicker.Checked = policy.StartTime.HasValue;
                if (this.startDateTimePicker.Checked)
                    this.startDateTimePicker.Value = policy.StartTime.Value;

                // Expiry time
                this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = !policy.ExpiryTime.HasValue;
                this.expiryDateTimePicker.Checked = policy.ExpiryTime.HasValue;
                if (this.expiryDateTimePicker.Checked)
                    this.expiryDateTimePicker.Value = policy.ExpiryTime.Value;

                // Permissions
                var hasPermissions = (policy.Permissions != SharedAccessPermissions.None);
                this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.addCheckBox.Enabled =
                    this.updateCheckBox.Enabled = this.deleteCheckBox.Enabled = !hasPermissions;
                // When the policy has no permissions, the check boxes keep their current state.
                // Setting them raises CheckedChanged, which copies each value into the model.
                // Query maps to the read box.
                if (hasPermissions)
                {
                    this.readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Query);
                    this.addCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Add);
                    this.updateCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Update);
                    this.deleteCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Delete);
                }
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            using (var dialog = new TablePolicyForm(null, this.Controller.Model.Policy, 
                this.Controller.Model.Account, this.Controller.Model.Table))
            {
                // Only an OK result changes the policy. Tag is set before Text so the TextChanged
                // handler sees the new policy.
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    var policy = dialog.Controller.Model.SelectedPolicy;
                    this.policyTextBox.Tag = policy;
                    this.policyTextBox.Text = policy.Id;
                }
            }
        }

        private void clearPolicyButton_Click(object sender, EventArgs e)
        {
            // Tag is cleared first so the TextChanged that follows unlocks every field.
            this.policyTextBox.Tag = null;
            this.policyTextBox.Text = string.Empty;
        }

        private void copyButton_Click(object sender, EventArgs e)
        {
            // The bare catch also absorbs any other clipboard failure, so copying never reports an
            // error.
            try { Clipboard.SetText(this.signatureTextBox.Text); }
            catch
            {
                // Some Terminal Server setups give an ACCESS_DENIED error.
            }
        }

        private void startPkTextBox_TextChanged(object sender, EventArgs e)
        {
            // Keys are trimmed, so " a " is stored as "a".
            this.Controller.Model.StartPartitionKey = this.startPkTextBox.Text.Trim();
        }

        private void startRkTextBox_TextChanged(object sender, EventArgs e)
        {
            this.Controller.Model.StartRowKey = this.startRkTextBox.Text.Trim();
        }

        private void endPkTextBox_TextChanged(object sender, EventArgs e)
        {
            this.Controller.Model.EndPartitionKey = this.endPkTextBox.Text.Trim();
        }

        private void endRkTextBox_TextChanged(object sender, EventArgs e)
        {
            this.Controller.Model.EndRowKey = this.endRkTextBox.Text.Trim();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var selectedIndex = this.protocolComboBox.SelectedIndex;
            // The list holds two items. Index 0 allows any protocol, and any other index restricts
            // the signature to HTTPS.
            switch (selectedIndex)
            {
                case 0:
                    this.Controller.Model.IsHttpsOnly = false;
                    break;

                default:
                    this.Controller.Model.IsHttpsOnly = true;
                    break;
            }
        }

        private void ipRangeFromTextBox_TextChanged(object sender, EventArgs e)
        {
            IPAddress ipAddress;
            var ipAddressStr = this.ipRangeFromTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(ipAddressStr) && IPAddress.TryParse(ipAddressStr, out ipAddress))
            {
                this.errorProvider.SetError(this.ipRangeToTextBox, null);
                this.Controller.Model.IpAddressFrom = ipAddress.ToString();
            }
            else
            {
                // A bad or empty entry clears the stored address and sets the invalid-address
                // error through the error provider.
                this.Controller.Model.IpAddressFrom = null;
                this.errorProvider.SetError(this.ipRangeToTextBox, Error.InvalidIpAddress);
            }
        }

        private void ipRangeToTextBox_TextChanged(object sender, EventArgs e)
        {
            IPAddress ipAddress;
            var ipAddressStr = this.ipRangeToTextBox.Text.Trim();
            // Same rule as the start of the range: trimmed, empty is rejected, and the parsed
            // address is stored normalized.
            if (!string.IsNullOrEmpty(ipAddressStr) && IPAddress.TryParse(ipAddressStr, out ipAddress))
            {
                this.errorProvider.SetError(this.ipRangeToTextBox, null);
                this.Controller.Model.IpAddressTo = ipAddress.ToString();
            }
            else
            {
                this.Controller.Model.IpAddressTo = null;
                this.errorProvider.SetError(this.ipRangeToTextBox, Error.InvalidIpAddress);
            }
        }
    }
}
