using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// The program's version and licence: the key, or the evaluation and its end date; a licence
    /// key can be installed from here.
    /// </summary>
    internal class AboutForm : DpiAwareForm
    {
        private readonly Label m_license = new Label { AutoSize = true, Location = new Point(12, 40), Name = "licenseLabel" };

        public AboutForm()
        {
            Text = "About " + Resources.TableXplorer;
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(400, 110);
            var version = new Label { AutoSize = true, Location = new Point(12, 12), Name = "versionLabel",
                Text = string.Format("{0} {1}", Resources.TableXplorer, typeof(AboutForm).Assembly.GetName().Version) };
            var install = new Button { Text = "Install License...", AutoSize = true, Location = new Point(12, 76), Name = "installLicenseButton" };
            var close = new Button { Text = "Close", DialogResult = DialogResult.Cancel, Location = new Point(313, 76), Name = "closeButton" };
            Controls.AddRange(new Control[] { version, m_license, install, close });
            CancelButton = close;
            install.Click += (sender, e) =>
            {
                using (var form = new InstallLicenseForm())
                {
                    form.ShowDialog(this);
                }
                ShowLicense();
            };
            ShowLicense();
        }

        public string LicenseText
        {
            get { return m_license.Text; }
        }

        private void ShowLicense()
        {
            string licenseKey;
            if (!LicenseHelper.IsEvaluation(out licenseKey))
            {
                m_license.Text = licenseKey;
                return;
            }
            var expires = LicenseHelper.GetEvaluationExpirationDate();
            m_license.Text = LicenseHelper.HasValidLicense()
                ? string.Format(CultureInfo.CurrentCulture, "{0}: {1:d}", Resources.Evaluation, expires)
                : string.Format(CultureInfo.CurrentCulture, "{0}: {1:d}", Resources.Expired, expires);
        }
    }
}
