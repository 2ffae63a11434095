/*
 * Dialog logic for entering or editing a cloud account, whose controls are bound to the
 * controller's model once the form loads. The OK button stays enabled only while both the account
 * name and the key are non-blank. Pressing OK checks the key through the controller, and it either
 * marks the key box with an error or closes the dialog with OK. A non-empty domain forces the
 * HTTPS box off and disables it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal partial class AzureAccountDetailsForm : Form
    {
        public Screen Screen { get; private set; }

        public AzureAccountDetailsController Controller { get; private set; }

        /// <summary>
        /// The account info may be null when a new account is being created, and it is passed on to
        /// the controller unchanged.
        /// </summary>
        public AzureAccountDetailsForm(Screen screen, IStorageAccountInfo accountInfo)
        {
            this.InitializeComponent();
            Screen = screen;
            Font = SystemFonts.DialogFont;
            Controller = new AzureAccountDetailsController(accountInfo);
        }

        private void EnableOkButton()
        {
            okButton.Enabled = accNameTextBox.Text.Trim().Length > 0 && accKeyTextBox.Text.Trim().Length > 0;
        }

        void AccountDetailsForm_Load(object sender, EventArgs e)
        {
            // The screen's origin is added to the form's position, so for example a Left of 100 on
            // a screen whose bounds start at 1920 places the form at 2020.
            Left += Screen.Bounds.Left;
            Top += Screen.Bounds.Top;

            Font = SystemFonts.DialogFont;

            // The name is read from the model, as the box is still empty until the binding below.
            if (!string.IsNullOrEmpty(Controller.Model.AccountName))
            {
                // An account that already has a name cannot be renamed here.
                accNameTextBox.Enabled = false;
            }
            // Setting the data source fills the boxes from the model, which fires their
            // TextChanged handlers.
            bindingSource.DataSource = Controller.Model;
            // The button state is recomputed once more after the binding has filled the name and
            // key boxes.
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The key is trimmed before validation, and a rejected key leaves the dialog open with
            // an error icon beside the key box.
            if (!Controller.ValidateKey(accKeyTextBox.Text.Trim()))
            {
                errorProvider.SetError(accKeyTextBox, Error.InvalidAccountKey);
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit to the key clears the error left by a failed OK.
            errorProvider.SetError(accKeyTextBox, null);
            EnableOkButton();
        }

        private void domainTextBox_TextChanged(object sender, EventArgs e)
        {
            // Emptying the domain re-enables the HTTPS box but does not tick it again.
            if (domainTextBox.Text.Trim().Length > 0)
            {
                useHttpsCheckBox.Checked = false;
                useHttpsCheckBox.Enabled = false;
            }
            else
            {
                useHttpsCheckBox.Enabled = true;
            }
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
