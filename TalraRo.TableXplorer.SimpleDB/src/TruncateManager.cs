/*
 * Opens the truncate dialog for one table after checking its inputs. A null account or a null or
 * empty table name throws ArgumentNullException. Without a valid license the user sees an expired
 * message and no dialog opens.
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
    internal static class TruncateManager
    {
        public static void TruncateData(IWin32Window owner, IStorageAccount account, string table)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (String.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException("table");
            }

            if (!LicenseHelper.HasValidLicense())
            {
                TaskDialogMessageBox.Show(owner, Resources.Expired, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The using block disposes the modal form once ShowDialog returns.
            using (TruncateForm form = new TruncateForm(account, table))
            {
                form.ShowDialog(owner);
            }
        }
    }
}
