/*
 * Dialog for editing S3 account settings. On load it fills its controls from the controller's
 * model, and it keeps OK enabled only while the account name and key are both non-blank. On OK it
 * trims the values, writes them back into the model, and closes with DialogResult.OK so the caller
 * can read the model.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal partial class AccountDetailsForm : Form
    {
        public AccountDetailsController Controller { get; private set; }

        public AccountDetailsForm(TalraRo.CloudXplorer.Common.Storage.IStorageAccountInfo accountInfo)
        {
            this.InitializeComponent();
            FormHelper.Init(this);
            this.Controller = new AccountDetailsController(accountInfo);
        }

        private void EnableOkButton()
        {
            // Whitespace-only input counts as empty; for example, a key of three spaces keeps OK
            // disabled.
            this.okButton.Enabled = (this.accNameTextBox.Text.Trim().Length > 0 && this.accKeyTextBox.Text.Trim().Length > 0);
        }

        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            AccountDetailsModel model = this.Controller.Model;
            this.accNameTextBox.Text = model.AccountName;
            this.accKeyTextBox.Text = model.AccountKey;
            this.useHttpsCheckBox.Checked = model.UseHttps;
            this.readOnlyCheckBox.Checked = model.IsReadOnly;
            this.displayNameTextBox.Text = model.DisplayName;
            this.groupNameComboBox.Text = model.GroupName;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            AccountDetailsModel model = this.Controller.Model;
            // Trimming here matches the check in EnableOkButton, so stored values never carry
            // leading or trailing spaces.
            model.AccountName = accNameTextBox.Text.Trim();
            model.AccountKey = accKeyTextBox.Text.Trim();
            model.UseHttps = useHttpsCheckBox.Checked;
            model.IsReadOnly = readOnlyCheckBox.Checked;
            model.DisplayName = displayNameTextBox.Text.Trim();
            model.GroupName = groupNameComboBox.Text.Trim();

            // Callers check DialogResult to know whether the model was updated. Cancel only closes
            // the form and never writes to the model.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
