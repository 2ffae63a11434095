/*
 * Edits Data Lake account settings in a modal dialog, keeping the values in the model of an
 * AccountDetailsController. On load the model's fields fill the controls. OK copies the trimmed
 * control values back into that same model and closes with DialogResult.OK, so the caller reads
 * Controller.Model afterwards. OK is enabled only while both the account name and the tenant
 * contain non-blank text.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal partial class AccountDetailsForm : Form
    {
        public AccountDetailsController Controller { get; private set; }

        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            InitializeComponent();

            FormHelper.Init(this);

            Controller = new AccountDetailsController(accountInfo);
        }

        /// <summary>
        /// Whitespace-only text counts as empty, so a tenant of "  " leaves OK disabled.
        /// </summary>
        private void EnableOkButton()
        {
            okButton.Enabled =
                this.accNameTextBox.Text.Trim().Length > 0 && this.tenantTextBox.Text.Trim().Length > 0;
        }

        /// <summary>
        /// Assigning the text boxes raises their TextChanged handlers, so the enabled state of OK
        /// is recomputed from the loaded values.
        /// </summary>
        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;

            this.tenantTextBox.Text = model.Tenant;
            this.accNameTextBox.Text = model.AccountName;
            this.readOnlyCheckBox.Checked = model.IsReadOnly;
            this.displayNameTextBox.Text = model.DisplayName;
            this.groupNameComboBox.Text = model.GroupName;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var model = Controller.Model;

            model.Tenant = tenantTextBox.Text.Trim();
            model.AccountName = accNameTextBox.Text.Trim();
            model.IsReadOnly = readOnlyCheckBox.Checked;
            model.DisplayName = displayNameTextBox.Text.Trim();
            model.GroupName = groupNameComboBox.Text.Trim();

            DialogResult = DialogResult.OK;
            Close();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tenantTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }
    }
}
