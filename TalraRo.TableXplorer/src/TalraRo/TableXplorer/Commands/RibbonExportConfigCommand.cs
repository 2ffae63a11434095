using System;
using System.IO;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.Commands
{
    /// <summary>
    /// Writes the configured accounts to an XML file chosen by the user, keys unencrypted so that
    /// Import configuration reads them on any machine; licence-gated like the import.
    /// </summary>
    internal class RibbonExportConfigCommand : CommandBase
    {
        public override void Execute(object state)
        {
            if (!LicenseHelper.HasValidLicense())
            {
                return;
            }
            try
            {
                using (var dialog = new SaveFileDialog { Filter = Resources.AllFiles, Title = Resources.ExportConfiguration, DefaultExt = "xml", OverwritePrompt = true })
                {
                    if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        Export(dialog.FileName);
                    }
                }
            }
            catch (Exception ex)
            {
                TaskDialogMessageBox.Show(ApplicationHelper.Owner, (ex.InnerException ?? ex).Message, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static void Export(string path)
        {
            using (var writer = new StreamWriter(path, false))
            {
                AccountManager.Save(writer, IoC.Resolve<AccountManager>().Accounts, false, false);
            }
        }
    }
}
