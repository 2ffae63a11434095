using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// Takes a licence key and installs it for this user or for all users of the machine.
    /// </summary>
    internal class InstallLicenseForm : DpiAwareForm
    {
        private readonly TextBox m_key = new TextBox { Location = new Point(12, 30), Width = 416, Name = "licenseKeyTextBox" };
        private readonly RadioButton m_user = new RadioButton { Text = "For me only", Checked = true, AutoSize = true, Location = new Point(12, 62), Name = "userRadioButton" };
        private readonly RadioButton m_machine = new RadioButton { Text = "For all users of this computer", AutoSize = true, Location = new Point(140, 62), Name = "machineRadioButton" };

        public InstallLicenseForm()
        {
            Controller = new InstallLicenseController();
            Text = "Install License";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(440, 130);
            var ok = new Button { Text = "Install", Location = new Point(272, 96), Name = "okButton" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(353, 96), Name = "cancelButton" };
            Controls.AddRange(new Control[] { new Label { Text = "License key:", AutoSize = true, Location = new Point(12, 10) }, m_key, m_user, m_machine, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += (sender, e) =>
            {
                Controller.Model.LicenseKey = m_key.Text.Trim();
                if (Controller.InstallLicense(m_user.Checked))
                {
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    TaskDialogMessageBox.Show(this, Resources.InvalidLicenseKey, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            };
        }

        public InstallLicenseController Controller { get; private set; }
    }
}
