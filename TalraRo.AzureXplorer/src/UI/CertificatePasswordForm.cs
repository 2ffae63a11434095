/*
 * Dialog that asks for a certificate password: the designer binds the masked text box to the
 * model's Password property, and the Load handler points that binding at the controller's model so
 * typed text reaches it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    partial class CertificatePasswordForm : Form
    {
        private CertificatePasswordController Controller;

        public CertificatePasswordForm(CertificatePasswordController controller)
        {
            InitializeComponent();

            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;

            this.Controller = controller;
        }

        private void passwordTextBox_TextChanged(object sender, EventArgs e)
        {
            // OK is enabled only while the box holds at least one character, rechecked on every
            // text change.
            okButton.Enabled = passwordTextBox.Text.Length > 0;
        }

        private void CertificatePasswordForm_Load(object sender, EventArgs e)
        {
            this.bindingSource.DataSource = this.Controller.Model;
        }
    }
}
