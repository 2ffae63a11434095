/*
 * Opens the backup window for an account or the export window for a single table, first checking
 * that a license is valid. Without one, a message box is shown and no window opens. Each form is
 * shown modally and disposed once it closes.
 */
namespace TalraRo.TableXplorer.SimpleDB
{
    using System;
    using System.Windows.Forms;
    using TalraRo.Licensing.Helpers;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.SimpleDB.UI;

    internal static class FileExportManager
    {
        /// <summary>
        /// Opens the backup window
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <param name="account">Account</param>
        public static void PerformBackup(IWin32Window owner, IStorageAccount account)
        {
            if (account == null)
            {
                // Thrown before the license check, so a missing account fails even when no license
                // is valid.
                throw new ArgumentNullException("account");
            }

            // With no valid license the user only sees the expired message and the method returns
            // without opening a form.
            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Properties.Resources.Expired, Properties.Resources.TableXplorer,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (var form = new BackupForm(account))
            {
                form.ShowDialog(owner);
            }
        }

        /// <summary>
        /// Opens the export window for a table
        /// </summary>
        /// <param name="owner">Owner window</param>
        /// <param name="account">Account</param>
        /// <param name="table">Table</param>
        public static void PerformExport(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (String.IsNullOrEmpty(table))
            {
                // An empty table name is rejected here too, with the same exception type as a null
                // one.
                throw new ArgumentNullException("table");
            }

            // The arguments are validated first, then the license is checked, the same way as in
            // PerformBackup.
            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Properties.Resources.Expired, Properties.Resources.TableXplorer,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (var form = new ExportForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
