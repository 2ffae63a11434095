/*
 * A MEF-exported account manager for Azure blob accounts. ShowProperties opens a modal details
 * form, prefilled from the given account or left blank when acc is null. If the form closes with
 * OK, it turns the form's model into a new StorageAccount. Otherwise it returns null.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

using TalraRo.CloudXplorer.AzureBlobs.UI;

using UriFormatException = System.UriFormatException;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public class StorageAccountManager : IStorageAccountManager
    {
        #region Implementation of IStorageAccountManager

        public string DisplayName
        {
            get { return Properties.Resources.AzureBlobsAccount; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            using (var frm = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (frm.ShowDialog(owner) == DialogResult.OK)
                {
                    // Converting the model can throw UriFormatException. The error is shown to the
                    // user with the inner exception's message when one exists, and the method then
                    // falls through to return null.
                    try
                    {
                        var accountInfo = frm.Controller.Model.ToStorageAccountInfo();
                        if (accountInfo != null)
                        {
                            return new StorageAccount(accountInfo, StorageAccountType.AzureBlobs);
                        }
                    }
                    catch (UriFormatException x)
                    {
                        TaskDialogMessageBox.Show(owner, (x.InnerException ?? x).Message,
                            Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Null means the form was cancelled, the model produced no account info, or the URI
            // was rejected.
            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.AzureBlobs; }
        }

        #endregion
    }
}
