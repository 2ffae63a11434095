/*
 * Entry point for importing a file into a table: it checks the arguments and the license, then
 * hands the account, the table list and the target table to a FileImportController and shows its
 * dialog.
 */
using System;

using System.Windows.Forms;
using System.Xml.XPath;
using System.Xml.Serialization;

using System.ComponentModel.Design;


using System.Diagnostics.CodeAnalysis;

using VSXtra.Shell;

using TalraRo.Licensing.Helpers;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TalraRo.AzureXplorer.Import.Properties;

namespace TalraRo.AzureXplorer.Import
{
  public static class FileImportManager
  {
    public static void PerformImport(IStorageAccount account, string[] tables, string table)
    {
      if (account == null)
        throw new ArgumentNullException("account");
      // An empty table name is also rejected with ArgumentNullException; tables is not checked.
      if (String.IsNullOrEmpty(table))
        throw new ArgumentNullException("table");

      // Without a valid license only a message is shown and no dialog opens.
      if (!LicenseHelper.HasValidLicense())
      {
        VsMessageBox.Show(Resources.Expired, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
        return;
      }

      FileImportController ctrl = new FileImportController(account, tables, table);
      ctrl.ShowDialog();
    }
  }
}
