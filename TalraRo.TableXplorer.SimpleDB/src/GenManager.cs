/*
 * Opens the data generation dialog for one table of a storage account after checking the arguments
 * and the license.
 */
using System;
using System.Windows.Forms;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB.Properties;
using TalraRo.TableXplorer.SimpleDB.UI;

namespace TalraRo.TableXplorer.SimpleDB
{
    /// <summary>
    /// Manages related data generation tasks.
    /// </summary>
    internal static class GenManager
    {
        public static void GenerateData(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("table");
            }

            // Without a valid license an expiry notice is shown, no dialog opens, and the method
            // returns.
            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, 
                    Resources.Expired, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);

                return;
            }

            // The dialog is modal over owner and is disposed when it closes.
            using (var form = new GenForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
