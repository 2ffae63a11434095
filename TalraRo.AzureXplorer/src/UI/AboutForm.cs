using System;
using System.Reflection;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// The product and version, the licence state (key, or the evaluation's end), and the button
    /// that installs a licence key.
    /// </summary>
    internal class AboutForm : Form
    {
        private readonly Label aboutLabel = new Label { AutoSize = true };
        private readonly Label licenseLabel = new Label { AutoSize = true };
        private readonly Button licenseButton = new Button { Text = "&Install license...", AutoSize = true };
        private readonly Button closeButton = new Button();

        public AboutForm()
        {
            var table = DialogLayout.Begin(this, "About " + Resources.AzureXplorer, closeButton, closeButton);
            closeButton.Text = "Close";
            closeButton.DialogResult = DialogResult.Cancel;
            closeButton.Parent.Controls.Add(licenseButton);
            ((FlowLayoutPanel)closeButton.Parent).WrapContents = false;
            table.ColumnCount = 1;
            table.Controls.Add(aboutLabel);
            table.Controls.Add(licenseLabel);

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            aboutLabel.Text = string.Format("{0} {1}.{2}.{3}", Resources.AzureXplorer, version.Major, version.Minor, version.Build);
            SetLicenseInformation();
            licenseButton.Click += (sender, e) =>
            {
                using (var form = new InstallLicenseForm())
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        SetLicenseInformation();
                    }
                }
            };
        }

        private void SetLicenseInformation()
        {
            string licenseKey;
            if (LicenseHelper.IsEvaluation(out licenseKey))
            {
                DateTime expiration = LicenseHelper.GetEvaluationExpirationDate();
                licenseLabel.Text = expiration < DateTime.UtcNow
                    ? "This AzureXplorer version has expired."
                    : Resources.Evaluation + ": " + expiration.ToShortDateString();
            }
            else
            {
                licenseLabel.Text = licenseKey;
            }
        }
    }
}
