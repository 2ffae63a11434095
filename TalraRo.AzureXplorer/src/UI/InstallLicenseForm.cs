/*
 * Dialog that takes a license key through data binding and installs it via its controller. It
 * closes with OK only when the install succeeds.
 */
using System;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class InstallLicenseForm : Form
    {
        public InstallLicenseForm()
        {
            InitializeComponent();

            Controller = new InstallLicenseController();
            Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        public InstallLicenseController Controller { get; private set; }

        private void InstallLicenseForm_Load(object sender, EventArgs e)
        {
            // The designer binds only to the model type; this supplies the controller's model
            // instance, so the text box edits its LicenseKey.
            bindingSource.DataSource = Controller.Model;
        }

        private void keyTextBox_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only keys keep the button disabled.
            installButton.Enabled = keyTextBox.Text.Trim().Length > 0;
        }

        private void installButton_Click(object sender, EventArgs e)
        {
            VsUIShell.SetWaitCursor();
            try
            {
                if (!Controller.InstallLicense())
                {
                    VsMessageBox.Show(Resources.InvalidLicenseKey, null, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                // Shows the inner exception's message when there is one, so wrapped failures
                // surface their cause; the dialog stays open.
                VsMessageBox.Show((ex.InnerException ?? ex).Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
