/*
 * Dialog that edits a OneDrive account through the controller's model. Load copies the model into
 * the controls. OK copies the trimmed control values back and closes with DialogResult.OK. Cancel
 * closes without touching the model. Each change to the business checkbox, the tenant or the
 * display name re-checks whether OK is enabled.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    partial class AccountDetailsForm : Form
    {
        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new AccountDetailsController(accountInfo);
        }

        public AccountDetailsController Controller { get; private set; }

        void EnableOkButton()
        {
            // OK needs a non-blank display name and, when business is checked, a non-blank tenant;
            // with business checked and tenant "  ", OK stays disabled.
            okButton.Enabled = (businessCheckBox.Checked && tenantTextBox.Text.Trim().Length > 0 ||
                !businessCheckBox.Checked)
                && displayNameTextBox.Text.Trim().Length > 0;
        }

        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            AccountDetailsModel model = Controller.Model;

            // Set before the tenant text, so a CheckedChanged that clears the tenant box runs
            // before the model's tenant is filled in.
            businessCheckBox.Checked = model.IsBusiness;

            if (model.IsBusiness)
            {
                tenantTextBox.Text = model.Tenant;
            }

            readOnlyCheckBox.Checked = model.IsReadOnly;
            displayNameTextBox.Text = model.DisplayName;
            groupNameComboBox.Text = model.GroupName;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            AccountDetailsModel model = Controller.Model;

            model.IsBusiness = businessCheckBox.Checked;
            // Copied even for non-business accounts, where the box has been cleared on unchecking.
            model.Tenant = tenantTextBox.Text.Trim();
            model.IsReadOnly = readOnlyCheckBox.Checked;
            model.DisplayName = displayNameTextBox.Text.Trim();
            model.GroupName = groupNameComboBox.Text.Trim();

            DialogResult = DialogResult.OK;

            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void businessCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            tenantTextBox.Enabled = tenantSuffixLabel.Enabled = businessCheckBox.Checked;

            if (!businessCheckBox.Checked)
            {
                // Clearing the tenant keeps a stale value from reaching the model after business
                // is turned off.
                tenantTextBox.Text = string.Empty;
            }

            EnableOkButton();
        }

        private void tenantTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void displayNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }
    }
}
