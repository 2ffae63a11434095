/*
 * A dialog for a development storage account's name, key, read-only flag and secondary-endpoint
 * flag, all kept in the controller's model. Load copies the model into the controls and locks the
 * name box when it already holds text. OK stays disabled until both the name and the key contain
 * non-blank text. Clicking OK checks the trimmed key through the controller and shows an error
 * beside the key box if the check fails. Otherwise it writes the trimmed values back into the
 * model and closes with an OK result.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal sealed partial class DevStorageAccountDetailsForm : Form
    {
        #region Public Fields

        public DevStorageAccountDetailsController Controller { get; private set; }

        #endregion

        #region Public Contructors

        public DevStorageAccountDetailsForm()
            : this(null) { }

        public DevStorageAccountDetailsForm(IStorageAccountInfo accountInfo)
        {
            InitializeComponent();
            this.Init();

            Controller = new DevStorageAccountDetailsController(accountInfo);
        }

        #endregion

        #region Private Methods

        private void EnableOkButton()
        {
            // Whitespace-only text counts as empty, so a key of three spaces keeps OK disabled.
            okButton.Enabled = accNameTextBox.Text.Trim().Length > 0 && accKeyTextBox.Text.Trim().Length > 0;
        }

        #endregion

        #region Event Handlers

        private void AzureDevAccountDetailsForm_Load(object sender, EventArgs e)
        {
            var model = Controller.Model;
            accNameTextBox.Text = model.AccountName;
            accKeyTextBox.Text = model.AccountKey;
            readOnlyCheckBox.Checked = model.IsReadOnly;
            useSecondaryEndpointCheckBox.Checked = model.UseSecondaryEndpoint;

            // Once a name is present it cannot be changed here; only the key and the two flags
            // stay editable.
            if (accNameTextBox.Text.Length > 0)
            {
                accNameTextBox.Enabled = false;
            }

            // This check is needed because the TextChanged handlers may not have run for these
            // assignments, for example when the model's values are empty.
            EnableOkButton();
        }

        private void accNameTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void accKeyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Editing the key clears any earlier invalid-key error so it does not linger while the
            // user corrects the text.
            errorProvider.SetError(accKeyTextBox, null);
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            if (!Controller.ValidateKey(accKeyTextBox.Text.Trim()))
            {
                // The dialog stays open and the model is left unchanged until a key passes the
                // check.
                errorProvider.SetError(accKeyTextBox, Error.InvalidAccountKey);
                return;
            }

            var model = Controller.Model;
            model.AccountName = accNameTextBox.Text.Trim();
            model.AccountKey = accKeyTextBox.Text.Trim();
            model.IsReadOnly = readOnlyCheckBox.Checked;
            model.UseSecondaryEndpoint = useSecondaryEndpointCheckBox.Checked;

            DialogResult = DialogResult.OK;
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            // The designer sets this button's DialogResult to Cancel, so the dialog returns Cancel
            // here.
            Close();
        }

        #endregion
    }
}
