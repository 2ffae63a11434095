/*
 * Provides the account-type label and the properties dialog through which an account of this type
 * is created or edited.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Properties;
using TalraRo.CloudXplorer.CloudDrive.UI;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.CloudDrive)]
    public class StorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get { return Resources.CloudDriveStorageAccount; }
        }

        /// <summary>
        /// Seeds the dialog with the existing account info, or with null for a new account. On OK a
        /// new StorageAccount is built from the dialog's model. If that throws, the message of the
        /// inner exception (or of the exception itself when there is none) is shown and null is
        /// returned. Cancel also returns null, and the form is disposed when the using block ends.
        /// </summary>
        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            using (var form = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(form.Controller.Model.ToStorageAccountInfo(), StorageAccountType.CloudDrive);
                    }
                    catch (System.Exception ex)
                    {
                        TaskDialogMessageBox.Show(owner, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.CloudDrive; }
        }
    }
}
