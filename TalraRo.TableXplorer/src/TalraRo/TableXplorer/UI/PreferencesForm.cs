using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Infrastructure;

namespace TalraRo.TableXplorer.UI
{
    /// <summary>
    /// The preferences kept in settings.xml: whether tables may be deleted.
    /// </summary>
    internal class PreferencesForm : DpiAwareForm
    {
        private readonly CheckBox m_preventTableDeletion = new CheckBox { Text = "Prevent the deletion of tables and domains", AutoSize = true, Location = new Point(12, 12), Name = "preventTableDeletionCheckBox" };

        public PreferencesForm()
        {
            Text = "Preferences";
            StartPosition = FormStartPosition.CenterParent;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(360, 90);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(192, 56), Name = "okButton" };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(276, 56), Name = "cancelButton" };
            Controls.AddRange(new Control[] { m_preventTableDeletion, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;

            var settingsManager = IoC.Resolve<SettingsManager>();
            m_preventTableDeletion.Checked = settingsManager.Settings != null && settingsManager.Settings.PreventTableDeletion;
            ok.Click += (sender, e) => Apply(settingsManager, m_preventTableDeletion.Checked);
        }

        public static void Apply(SettingsManager settingsManager, bool preventTableDeletion)
        {
            if (settingsManager.Settings == null)
            {
                settingsManager.LoadSettings();
            }
            settingsManager.Settings.PreventTableDeletion = preventTableDeletion;
            settingsManager.SaveSettings();
        }
    }
}
