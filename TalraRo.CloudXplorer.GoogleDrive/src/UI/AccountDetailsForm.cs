/*
 * Dialog that edits an AccountDetailsModel. Load copies the model's values into the controls. OK
 * copies them back, trimmed, and closes with DialogResult.OK. Cancel closes without touching the
 * model.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    using System;
    using System.Windows.Forms;

    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;

    internal partial class AccountDetailsForm : Form
    {
        #region Properties

        public AccountDetailsController Controller
        {
            get;
            private set;
        }

        #endregion

        #region Constructors 

        /// <summary>
        /// InitializeComponent runs first so the controls exist. The controller is created here,
        /// before Load fires and reads its model.
        /// </summary>
        public AccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            this.InitializeComponent();
            FormHelper.Init(this);

            this.Controller = new AccountDetailsController(accountInfo);
        }

        #endregion

        private void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            AccountDetailsModel model = this.Controller.Model;

            this.readOnlyCheckBox.Checked = model.IsReadOnly;
            this.displayNameTextBox.Text = model.DisplayName;
            this.groupNameComboBox.Text = model.GroupName;
        }

        #region Control Event Handlers

        /// <summary>
        /// Setting DialogResult to OK before Close is what ShowDialog returns, and the caller only
        /// converts the model in that case.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            AccountDetailsModel model = this.Controller.Model;

            model.IsReadOnly = this.readOnlyCheckBox.Checked;
            model.DisplayName = this.displayNameTextBox.Text.Trim();
            model.GroupName = this.groupNameComboBox.Text.Trim();

            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// The cancel button's DialogResult is Cancel, so closing here makes ShowDialog return
        /// Cancel.
        /// </summary>
        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #endregion
    }
}
