/*
 * Collects a license key and a user-or-server choice, hands them to an install controller, and
 * closes with OK only when the controller accepts the key. Rejected keys and thrown errors are
 * both shown in a message box and leave the dialog open for another try.
 */
using System;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using Properties = TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI
{
    internal partial class InstallLicenseForm : Form
    {
        public InstallLicenseController Controller { get; private set; }

        public InstallLicenseForm()
        {
            InitializeComponent();

            Controller = new InstallLicenseController();
            FormHelper.Init(this);
        }

        private void InstallLicenseForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Whitespace alone does not count as a key, so the install button stays disabled until at
        /// least one non-blank character is typed.
        /// </summary>
        private void keyTextBox_TextChanged(object sender, EventArgs e)
        {
            installButton.Enabled = (keyTextBox.Text.Trim().Length > 0);
        }

        private void installButton_Click(object sender, EventArgs e)
        {
            try
            {
                string key = keyTextBox.Text.Trim();
                // The server radio button is never read; not checking the user option is what
                // selects a server license.
                bool isUserLicense = userLicenseRadioButton.Checked;

                if (!Controller.InstallLicense(key, isUserLicense))
                {
                    TaskDialogMessageBox.Show(this, Properties.Resources.InvalidLicenseKey, Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // OK tells the caller the license was installed; the close button is wired to
                // Cancel.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception exc)
            {
                // Prefers the inner exception's message, since a wrapped exception's own message
                // is usually less specific.
                TaskDialogMessageBox.Show(this, (exc.InnerException ?? exc).Message, Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
