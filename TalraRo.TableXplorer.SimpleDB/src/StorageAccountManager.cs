/*
 * Account manager for Amazon SimpleDB that supplies the display name and account type. It edits
 * account settings through a modal details dialog and turns the confirmed dialog model into a new
 * StorageAccount.
 */
namespace TalraRo.TableXplorer.SimpleDB
{
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.SimpleDB.Infrastructure;
    using TalraRo.TableXplorer.SimpleDB.UI;

    public class StorageAccountManager : IStorageAccountManager, IStorageAccountContext
    {
        public string DisplayName
        {
            get { return Properties.Resources.AmazonSimpleDBAccount; }
        }

        public StorageAccount ShowProperties(System.Windows.Forms.IWin32Window owner, StorageAccount acc)
        {
            // A null account opens the dialog with no existing account info, which lets it create
            // a new account.
            using (var dialog = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (dialog.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(dialog.Controller.Model.ToStorageAccountInfo(), StorageAccountType.AmazonSimpleDB);
                    }
                    catch (System.Exception x)
                    {
                        // A failed conversion shows the inner exception's message when there is
                        // one. The method then falls through to return null, the same result as a
                        // cancelled dialog.
                        TaskDialogMessageBox.Show(owner, (x.InnerException ?? x).Message, Properties.Resources.TableXplorer, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                }
            }

            return null;
        }

        public StorageAccountType Type
        {
            get { return StorageAccountType.AmazonSimpleDB; }
        }
    }
}
