/*
 * Checks the account and table, then opens the data generation form modally over the owner window,
 * but only when a valid license is present. Without one, it shows an expiry notice and returns.
 */
using System;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure
{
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

            // The argument checks run before the license check, so bad input throws even when no
            // license is present.
            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Resources.Expired, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The form is disposed as soon as the modal dialog closes.
            using (var form = new GenForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
	}
}
