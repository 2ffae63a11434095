/*
 * Opens the backup dialog for a whole storage account or the export dialog for one table, each
 * shown modally over the given owner window. Arguments are checked first, then the license;
 * without a valid license the user sees an expiry message and no dialog opens.
 */
using System;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure
{
    static class FileExportManager
    {
        public static void PerformBackup(IWin32Window owner, IStorageAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("account");
            

            // Argument checks run before this, so a null account throws even when no license is
            // present.
            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(
                    owner,
                    Resources.Expired,
                    Resources.TableXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // Disposal runs when ShowDialog returns, that is, once the user has closed the dialog.
            using (var form = new BackupForm(account))
            {
                form.ShowDialog(owner);
            }
        }

        public static void PerformExport(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
                throw new ArgumentNullException("account");
            
            // An empty table name is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(table))
                throw new ArgumentNullException("table");

            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(
                    owner,
                    Resources.Expired,
                    Resources.TableXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            using (var form = new ExportForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
