using System;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure
{
    static class FileImportManager
    {
        /// <summary>
        /// Opens the import dialog for the table; without a valid licence only the expiry notice
        /// is shown.
        /// </summary>
        public static void PerformImport(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("table");
            }

            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Resources.Expired, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            using (var form = new ImportForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
