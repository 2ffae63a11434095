/*
 * Gives account management its Azure Files entry: a display name, the account type and a dialog
 * for editing an account. ShowProperties opens AccountDetailsForm with the existing account's
 * info, or with null for a new account. On OK, it turns the form's model into account info and
 * wraps it in a StorageAccount tagged AzureFiles. Cancel, a null conversion or a URI format error
 * returns null, and the error case shows a message box first.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles
{
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.AzureFiles)]
    public class StorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get { return Resources.AzureFilesAccount; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // The using block disposes the form even when the method returns from inside it.
            using (var accDlg = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (accDlg.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        var accountInfo = accDlg.Controller.Model.ToStorageAccountInfo();
                        if (accountInfo != null)
                        {
                            return new StorageAccount(accountInfo, AccountType);
                        }
                    }
                    catch (System.UriFormatException ex)
                    {
                        // The message comes from the inner exception when there is one, and
                        // otherwise from the caught exception.
                        TaskDialogMessageBox.Show(
                            owner,
                            (ex.InnerException ?? ex).Message,
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            // Reached on cancel, on a null conversion, or after the error message, so the caller
            // gets no account.
            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.AzureFiles; }
        }
    }
}
