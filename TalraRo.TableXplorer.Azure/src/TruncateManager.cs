/*
 * Opens the truncate dialog for one table of a storage account, shown modally over the owner
 * window. It rejects a null account or an empty table name, and without a valid license it shows
 * an expiry message instead of the dialog.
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
    static class TruncateManager
    {
        public static void TruncateData(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
                throw new ArgumentNullException("account");
            
            if (string.IsNullOrEmpty(table))
                throw new ArgumentNullException("table");

            // The license is checked only after both arguments pass.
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

            // The form is disposed after the modal dialog has closed.
            using (var form = new TruncateForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
