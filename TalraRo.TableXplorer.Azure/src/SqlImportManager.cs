/*
 * Opens the SQL import wizard for one table of a storage account, after checking the arguments and
 * the license.
 */
using System;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure {
    internal static class SqlImportManager {
        public static void PerformImport(IWin32Window owner, IStorageAccount account,
            string table) {
            if (account == null) {
                throw new ArgumentNullException("account");
            }
            // An empty table name is also rejected with ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrEmpty(table)) {
                throw new ArgumentNullException("table");
            }

            // Arguments are validated before the license check, so bad input throws even when
            // unlicensed; without a valid license only a message is shown.
            if (!LicenseHelper.HasValidLicense()) {
                TaskDialogMessageBox.Show(owner,
                    Properties.Resources.Expired,
                    Properties.Resources.TableXplorer,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            // ShowDialog blocks until the wizard closes, and the using block then disposes the
            // form.
            using (var form = new SqlImportWizardForm(account, table)) {
                form.ShowDialog(owner);
            }
        }
    }
}
