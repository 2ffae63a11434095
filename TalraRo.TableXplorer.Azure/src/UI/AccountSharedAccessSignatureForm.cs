/*
 * A dialog that builds an account-level shared access signature from user choices and shows it.
 * Each control's change handler copies its value into Controller.Model. A PropertyChanged handler,
 * attached during Load, asks the controller for a new signature and writes it to the read-only
 * text box, or blanks the box if creation throws. Load attaches that handler after setting the
 * protocol, API version and expiry defaults but before setting the default permission and resource
 * check boxes. Only those later assignments can reach the handler.
 */
using System;
using System.Net;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI {
    using TalraRo.TableXplorer.Common.UI;

    partial class AccountSharedAccessSignatureForm : DpiAwareForm {
        public AccountSharedAccessSignatureController Controller { get; private set; }

        /// <summary>
        /// InitializeComponent must run first because it creates the controls the handlers below
        /// read.
        /// </summary>
        public AccountSharedAccessSignatureForm(IStorageAccount account) {
            this.InitializeComponent();
            this.Font = System.Drawing.SystemFonts.DialogFont;
            this.Controller = new AccountSharedAccessSignatureController(account);
        }

        private void AccountSharedAccessSignatureForm_Load(object sender, EventArgs e) {
            this.protocolComboBox.SelectedIndex = 0;
            this.apiVersionComboBox.SelectedIndex = 0;
            // The default expiry is one day from now, in local time. The start picker starts
            // unchecked, so no start time is set until the user ticks it.
            this.expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddDays(1);

            // This is subscribed only after the defaults above are in place. Those earlier
            // assignments update the model without producing a signature through this handler.
            this.Controller.Model.PropertyChanged += (s, ee) => {
                this.Cursor = Cursors.WaitCursor;
                // Pumping messages lets the wait cursor appear before the possibly slow signature
                // call.
                Application.DoEvents();
                try {
                    this.signatureTextBox.Text = this.Controller.CreateSignature();
                } catch (Exception) {
                    // A failed build leaves the box empty rather than showing a signature for
                    // earlier settings.
                    this.signatureTextBox.Text = string.Empty;
                } finally {
                    this.Cursor = Cursors.Default;
                }
            };

            this.readCheckBox.Checked = this.listCheckBox.Checked = true;
            this.entityResourceCheckBox.Checked = this.tableResourceCheckBox.Checked = true;
        }

        private void startDateTimePicker_ValueChanged(object sender, EventArgs e) {
            // The picker's own check box decides whether a start time exists. When it is
            // unchecked, StartTime is null whatever date is shown.
            if (!this.startDateTimePicker.Checked) {
                this.Controller.Model.StartTime = null;
            } else {
                this.Controller.Model.StartTime = this.startDateTimePicker.Value;
            }
        }

        private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e) {
            this.Controller.Model.ExpiryTime = this.expiryDateTimePicker.Value;
        }

        private void addCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.AddAccess = this.addCheckBox.Checked;
        }

        private void readCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.ReadAccess = this.readCheckBox.Checked;
        }

        private void writeCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.WriteAccess = this.writeCheckBox.Checked;
        }

        private void deleteCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.DeleteAccess = this.deleteCheckBox.Checked;
        }

        private void listCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.ListAccess = this.listCheckBox.Checked;
        }

        private void createCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.CreateAccess = this.createCheckBox.Checked;
        }

        private void apiVersionComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Index 0 means no explicit version (null). Any other index passes the item's text
            // through unchanged.
            switch (this.apiVersionComboBox.SelectedIndex) {
                case 0:
                    this.Controller.Model.ApiVersion = null;
                    break;
                default:
                    this.Controller.Model.ApiVersion = (string)this.apiVersionComboBox.SelectedItem;
                    break;
            }
        }

        private void ipRangeFromTextBox_TextChanged(object sender, EventArgs e) {
            IPAddress ip;
            var value = this.ipRangeFromTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(value) && IPAddress.TryParse(value, out ip)) {
                this.errorProvider.SetError(this.ipRangeFromTextBox, null);
                this.Controller.Model.IpAddressFrom = ip.ToString();
            } else {
                this.Controller.Model.IpAddressFrom = null;
                this.errorProvider.SetError(this.ipRangeFromTextBox, Error.InvalidIpAddress);
            }
        }

        private void ipRangeToTextBox_TextChanged(object sender, EventArgs e) {
            IPAddress ip;
            var value = this.ipRangeToTextBox.Text.Trim();
            // Same rule as the start address: an empty box also counts as invalid and is flagged.
            if (!string.IsNullOrEmpty(value) && IPAddress.TryParse(value, out ip)) {
                this.errorProvider.SetError(this.ipRangeToTextBox, null);
                this.Controller.Model.IpAddressTo = ip.ToString();
            } else {
                this.Controller.Model.IpAddressTo = null;
                this.errorProvider.SetError(this.ipRangeToTextBox, Error.InvalidIpAddress);
            }
        }

        private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Index 0 allows any protocol. Every other index sets HTTPS only.
            switch (this.protocolComboBox.SelectedIndex) {
                case 0:
                    this.Controller.Model.IsHttpsOnly = false;
                    break;
                default:
                    this.Controller.Model.IsHttpsOnly = true;
                    break;
            }
        }

        private void entityResourceCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.ObjectResource = this.entityResourceCheckBox.Checked;
        }

        private void tableResourceCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.ContainerResource = this.tableResourceCheckBox.Checked;
        }

        private void serviceResourceCheckBox_CheckedChanged(object sender, EventArgs e) {
            this.Controller.Model.ServiceResource = this.serviceResourceCheckBox.Checked;
        }

        private void copyClipboardButton_Click(object sender, EventArgs e) {
            try {
                // Clipboard errors are ignored. Clipboard.SetText throws on empty text, which
                // happens whenever signature creation failed.
                Clipboard.SetText(this.signatureTextBox.Text);
            } catch (Exception) {
            }
        }

        private void signatureTextBox_KeyDown(object sender, KeyEventArgs e) {
            // Only Ctrl+A is consumed, to select the whole signature. Every other key is left
            // unhandled so normal text box behaviour such as copying still works.
            e.Handled = true;
            switch (e.KeyData) {
                case Keys.Control | Keys.A:
                    this.signatureTextBox.SelectAll();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        private void closeButton_Click(object sender, EventArgs e) {
            // The designer also makes this button the form's CancelButton, so Escape closes the
            // dialog too.
            this.Close();
        }

    }
}
