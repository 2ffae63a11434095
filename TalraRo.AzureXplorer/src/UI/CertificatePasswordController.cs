/*
 * Pairs a new password model with a dialog. The model stays on the controller, so entered values
 * can still be read after the form is closed.
 */
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.UI
{
    internal class CertificatePasswordController
    {
        public CertificatePasswordModel Model
        {
            get;
            private set;
        }

        public CertificatePasswordController()
        {
            Model = new CertificatePasswordModel();
        }

        public DialogResult ShowDialog()
        {
            // The form is disposed when ShowDialog returns, and its DialogResult is passed back.
            using (var form = new CertificatePasswordForm(this))
            {
                return form.ShowDialog();
            }
        }
    }
}
