/*
 * Gives the display name and account type for development storage, and opens a modal details
 * dialog that builds a new StorageAccount from the edited model.
 */
using System;
using System.Windows.Forms;

using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Azure.UI;
using Res = TalraRo.TableXplorer.Azure.Properties.Resources;

namespace TalraRo.TableXplorer.Azure
{
    public class DevStorageAccountManager : IStorageAccountManager, IStorageAccountContext
    {
        public string DisplayName
        {
            get { return Res.AzureTablesDevStorageAccount; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // A null account opens the form with null account info; the form is disposed on every
            // exit path.
            using (DevStorageAccountDetailsForm form = new DevStorageAccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(form.Controller.Model.ToStorageAccountInfo(), StorageAccountType.WindowsAzureDevStorage);
                    }
                    catch (UriFormatException ex)
                    {
                        // Shows the inner exception's message when there is one, else the
                        // UriFormatException's own, then falls through to return null.
                        Exception err = ex.InnerException ?? ex;

                        TaskDialogMessageBox.Show(owner, err.Message, Res.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Reached on cancel or on an invalid URI, so callers get no account in both cases.
            return null;
        }

        public StorageAccountType Type
        {
            get { return StorageAccountType.WindowsAzureDevStorage; }
        }
    }
}
