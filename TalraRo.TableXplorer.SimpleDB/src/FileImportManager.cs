using System;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Properties;
using TalraRo.TableXplorer.SimpleDB.UI;

namespace TalraRo.TableXplorer.SimpleDB
{
    static class FileImportManager
    {
        /// <summary>
        /// Performs a file import
        /// </summary>
        /// <param name="owner">An object that represents the owner window.</param>
        /// <param name="account">The storage account.</param>
        /// <param name="table">The table.</param>
        /// <exception cref="ArgumentNullException">Thrown if account is null.</exception>
        /// <exception cref="ArgumentNullException">Thrown if table is null or empty string.</exception>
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

            // Without a valid licence the user is told and the import form never opens.
            if(!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Resources.Expired, Resources.TableXplorer, 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The dialog is modal and disposed afterwards; the result is not inspected.
            using (ImportForm form = new ImportForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
