/*
 * A ribbon command that imports storage account settings from a user-chosen file. It is always
 * enabled. On execution it requires a valid license, then shows an open-file dialog and reads the
 * file through the static AccountManager.Load. It passes any accounts found to the AccountManager
 * instance resolved from IoC. Any failure is shown in an error message box.
 */
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.Commands
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Licensing.Helpers;

    internal class RibbonImportConfigCommand : CommandBase
    {
        public override bool IsEnabled(object state)
        {
            return true;
        }

        public override void Execute(object state)
        {
            // Without a valid license the command returns without any message.
            if (LicenseHelper.HasValidLicense())
            {
                try
                {
                    ApplicationHelper.SetWaitCursor(true);
                    // The inner finally clears the wait cursor even when the dialog or the load
                    // throws, before the outer catch shows the error.
                    try
                    {
                        using (var dialog = new OpenFileDialog { Filter = Resources.AllFiles, Title = Resources.ImportConfiguration, CheckFileExists = true, CheckPathExists = true, DefaultExt = "xml" })
                        {
                            if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                            {
                                using (var reader = new StreamReader(dialog.FileName))
                                {
                                    var storageAccounts = AccountManager.Load(reader, false, false);
                                    // An empty result skips the instance Load, so a file with no
                                    // accounts leaves the current accounts unchanged.
                                    if (storageAccounts.Count > 0) IoC.Resolve<AccountManager>().Load(storageAccounts, true);
                                }
                            }
                        }
                    }
                    finally
                    {
                        ApplicationHelper.SetWaitCursor(false);
                    }
                }
                catch (Exception ex)
                {
                    // The inner exception's message is shown when there is one, otherwise the
                    // exception's own message.
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, (ex.InnerException ?? ex).Message, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
    }
}
