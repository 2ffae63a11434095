using System;
using System.ComponentModel.Composition;
using System.Security.Permissions;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Properties;
using TalraRo.CloudXplorer.OneDrive.UI;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// OneDrive storage account manager.
    /// </summary>
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class OneDriveStorageAccountManager : IStorageAccountManager
    {
        /// <summary>
        /// Gets the account type display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName
        {
            get { return Resources.OneDriveAccount; }
        }

        /// <summary>
        /// Shows the properties.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="acc">The account.</param>
        /// <returns></returns>
        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // A null account opens an empty form for a new account; otherwise the form shows the
            // existing account's info.
            using (var detailsForm = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (detailsForm.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        // Building the account can throw on invalid input; the error is shown to
                        // the user and null is returned.
                        return new StorageAccount(
                            detailsForm.Controller.Model.ToStorageAccountInfo(), StorageAccountType.OneDrive);
                    }
                    catch (Exception ex)
                    {
                        // The inner exception's message is preferred because it usually names the
                        // real cause.
                        TaskDialogMessageBox.Show(
                            owner, (ex.InnerException ?? ex).Message,
                            Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // Null means the dialog was cancelled or the input failed.
            return null;
        }

        /// <summary>
        /// Gets the account type.
        /// </summary>
        /// <value>The type of the account.</value>
        public StorageAccountType AccountType
        {
            get { return StorageAccountType.OneDrive; }
        }
    }
}
