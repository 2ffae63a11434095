/*
 * Edits an account's read-only flag, display name and group name in a dialog. On Load the
 * controller's model fills the controls, and only OK copies the trimmed values back into that
 * model.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal partial class AccountDetailsForm : Form
    {
        public AccountDetailsController Controller { get; private set; }

        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            this.InitializeComponent();

            FormHelper.Init(this);

            this.Controller = new AccountDetailsController(accountInfo);
        }

        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            var model = this.Controller.Model;

            this.readOnlyCheckBox.Checked = model.IsReadOnly;
            this.displayNameTextBox.Text = model.DisplayName;
            this.groupNameComboBox.Text = model.GroupName;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var model = this.Controller.Model;

            model.IsReadOnly = this.readOnlyCheckBox.Checked;
            // Trimmed so surrounding spaces never reach the model; an all-blank field becomes an
            // empty string, which ToStorageAccountInfo then ignores.
            model.DisplayName = this.displayNameTextBox.Text.Trim();
            model.GroupName = this.groupNameComboBox.Text.Trim();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Closes without touching the model; the designer gives this button DialogResult.Cancel,
        /// so the dialog reports Cancel.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
