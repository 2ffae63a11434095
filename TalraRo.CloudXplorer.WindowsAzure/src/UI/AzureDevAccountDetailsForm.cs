/*
 * Dialog for entering a development account's name and key. The text boxes are bound through
 * bindingSource to the controller's model. Load points the binding at Controller.Model. OK stays
 * disabled until both boxes hold non-blank text, and the controller checks the key only when OK is
 * clicked. The error icon stays until the key text changes again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal partial class AzureDevAccountDetailsForm : Form
    {
        public AzureDevAccountDetailsController Controller { get; private set; }

        public AzureDevAccountDetailsForm()
            : this(null)
        {
        }

        public AzureDevAccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            InitializeComponent();
            this.Font = SystemFonts.DialogFont;
            // The controller is created in the constructor because the Load handler reads
            // Controller.Model.
            Controller = new AzureDevAccountDetailsController(accountInfo);
        }

        private void EnableOkButton()
        {
            // Whitespace-only text counts as empty, so "  " keeps OK disabled.
            okButton.Enabled = accNameTextBox.Text.Trim().Length > 0 && accKeyTextBox.Text.Trim().Length > 0;
        }

        private void AzureDevAccountDetailsForm_Load(object sender, EventArgs e)
        {
            this.Font = SystemFonts.DialogFont;
            // A name in the model (an edited account's, or the emulator's fixed default for a new
            // one) is locked, so only the key can change; the box is empty until the binding below.
            if (!string.IsNullOrEmpty(Controller.Model.AccountName))
            {
                accNameTextBox.Enabled = false;
            }
            bindingSource.DataSource = Controller.Model;
            EnableOkButton();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Any edit clears the error left by a failed OK click.
            errorProvider.SetError(accKeyTextBox, null);
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (!Controller.ValidateKey(accKeyTextBox.Text.Trim()))
            {
                errorProvider.SetError(accKeyTextBox, Error.InvalidAccountKey);
                return;
            }
            // The caller sees OK only after the key passes; the entered values reach the model
            // through the bindings.
            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
