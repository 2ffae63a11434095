/*
 * Entry point for the SQL import: it checks its arguments and the license, then hands control to
 * ImportController, which shows the import dialog. Without a valid license it shows the
 * Resources.Expired message and starts no import.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Import.Properties;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Import
{
    /// <summary>
    /// Manager class for performing SQL data import
    /// </summary>
    public static class SqlImportManager
    {
        /// <summary>
        /// Public method for initiating the import process
        /// </summary>
        public static void PerformImport(IStorageAccount account, string table)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            // An empty table name is rejected the same way as a null one, with
            // ArgumentNullException.
            if (String.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("table");
            }

            if (!Licensing.Helpers.LicenseHelper.HasValidLicense())
            {
                VsMessageBox.Show(Resources.Expired, null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            ImportController importController = new ImportController(account, table);
            // Blocks until the user closes the import dialog.
            importController.ShowDialog();
        }
    }
}
