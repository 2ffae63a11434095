using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Azure.DataLake.UI;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// StorageAccountManager in <see cref="TalraRo.CloudXplorer.Azure.DataLake"/>
    /// </summary>
    /// <seealso cref="IStorageAccountManager" />
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class StorageAccountManager : IStorageAccountManager
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName
        {
            get { return Resources.AzureDataLakeStorageAccount; }
        }

        /// <summary>
        /// Shows the properties.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="acc">The account to edit, set to null to add new.</param>
        /// <returns></returns>
        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // With no existing account the dialog opens empty, which adds a new account instead of
            // editing one.
            using (var dialog = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (dialog.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        // Errors from building the account are shown to the user, and then null is
                        // returned, the same as on cancel.
                        return new StorageAccount(dialog.Controller.Model.ToStorageAccountInfo(), StorageAccountType.AzureDataLake);
                    }
                    catch (Exception ex)
                    {
                        // The inner exception's message is shown when there is one, otherwise the
                        // exception's own message.
                        TaskDialogMessageBox.Show(owner, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the type of the account managed by this manager.
        /// </summary>
        /// <value>
        /// The type of the account.
        /// </value>
        public StorageAccountType AccountType
        {
            get { return StorageAccountType.AzureDataLake; }
        }
    }
}
