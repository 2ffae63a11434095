/*
 * Checks the import target and the license, then shows the SQL import wizard modally for the given
 * storage account and table.
 */
namespace TalraRo.TableXplorer.SimpleDB
{
    using System;
    using System.Windows.Forms;

    using TalraRo.Licensing.Helpers;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.SimpleDB.Properties;
    using TalraRo.TableXplorer.SimpleDB.UI;

    internal static class SqlImportManager
    {
        public static void PerformImport(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
            {
                // Cannot import to null storage account
                throw new ArgumentNullException("account");
            }

            if (String.IsNullOrEmpty(table))
            {
                // Cannot import to null or empty domain
                throw new ArgumentNullException("table");
            }

            // Without a valid license the user sees the expired message and the wizard never
            // opens; the method returns normally rather than throwing.
            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Resources.Expired, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }


            // The using block disposes the wizard once its modal dialog closes, whatever result it
            // returns.
            using (var importForm = new SqlImportWizardForm(account, table))
            {
                importForm.ShowDialog(owner);
            }
        }
    }
}
