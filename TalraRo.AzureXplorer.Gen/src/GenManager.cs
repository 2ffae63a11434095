/*
 * Public entry point that checks its arguments, builds a GenController for the account and table,
 * and shows the generation dialog only when a valid license exists; otherwise it shows the expired
 * message and returns.
 */
namespace TalraRo.AzureXplorer.Gen
{
    using System;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Common;
    using TalraRo.AzureXplorer.Gen.Properties;
    using TalraRo.Licensing.Helpers;
    using VSXtra.Shell;

    public static class GenManager
    {
        public static void GenerateData(IStorageAccount account, string table)
        {
            if (account == null)
            {
               throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(table))
            {
               throw new ArgumentNullException("table");
            }

            var ctl = new GenController(account, table);

            if (!LicenseHelper.HasValidLicense())
            {
                VsMessageBox.Show(Resources.Expired, null, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Shell modeless windows stay disabled while the modal form is open and are re-enabled
            // in finally, even if the dialog throws.
            VsUIShell.EnableModeless(false);

            try
            {
                ctl.ShowDialog();
            }
            finally
            {
                VsUIShell.EnableModeless(true);
            }
        }
    }
}
