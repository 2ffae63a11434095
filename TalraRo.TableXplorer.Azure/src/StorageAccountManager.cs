/*
 * Supplies the Windows Azure tables account type: it reports its display name and type, and
 * creates or edits an account through a modal details dialog. The result is a new StorageAccount
 * built from the dialog's model, or null.
 */
#region Imports

using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;

#endregion

namespace TalraRo.TableXplorer.Azure
{
    public class StorageAccountManager : IStorageAccountManager, IStorageAccountContext
    {
        #region IStorageAccountManager Members

        public string DisplayName
        {
            get { return Resources.AzureTablesAccount; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // A null account opens the form with no account info; otherwise the existing account's
            // info is passed in for editing.
            using (var form = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        // Conversion can throw UriFormatException, which is shown to the user
                        // instead of propagating.
                        IStorageAccountInfo info = form.Controller.Model.ToStorageAccountInfo();
                        if (info != null)
                        {
                            return new StorageAccount(info, StorageAccountType.WindowsAzure);
                        }
                    }
                    catch (UriFormatException ex)
                    {
                        // The inner exception's message is preferred when one exists.
                        TaskDialogMessageBox.Show(owner, (ex.InnerException ?? ex).Message, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Null covers a cancelled dialog, a null conversion result, or a URI format error.
            return null;
        }

        public StorageAccountType Type
        {
            get { return StorageAccountType.WindowsAzure; }
        }

        #endregion
    }
}
