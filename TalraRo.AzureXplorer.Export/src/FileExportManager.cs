/*
 * Entry point for a table export: it checks the arguments and the license, then runs the export
 * dialog with the shell's modeless windows disabled.
 */
using System;
using System.Windows.Forms;

using VSXtra.Shell;

using TalraRo.AzureXplorer.Common;

using TalraRo.Licensing.Helpers;

namespace TalraRo.AzureXplorer.Export
{
    public static class FileExportManager
    {
        public static void PerformExport(IStorageAccount account, string[] tables, string table)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            // Only table is checked for being non-empty; tables is passed on unchecked.
            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("table");
            }

            // Without a valid license the user sees a message and nothing is exported.
            if (!LicenseHelper.HasValidLicense())
            {
                VsMessageBox.Show(Properties.Resources.Expired,
                    null,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            ExportController controller = new ExportController(account, tables, table);

            // The finally block re-enables modeless windows even if the dialog throws.
            VsUIShell.EnableModeless(false);
            try
            {
                controller.ShowDialog();
            }
            finally
            {
                VsUIShell.EnableModeless(true);
            }
        }
    }
}
