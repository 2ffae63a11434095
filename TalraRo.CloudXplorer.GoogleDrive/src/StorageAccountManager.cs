/*
 * Lets the user create or edit a Google Drive account through AccountDetailsForm and returns the
 * result as a new StorageAccount. It is exported through MEF for the GoogleDrive account type.
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using System;
    using System.Windows.Forms;
    using System.ComponentModel.Composition;

    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleDrive.UI;
    using TalraRo.CloudXplorer.GoogleDrive.Properties;

    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class StorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get
            {
                return Properties.Resources.GoogleDriveAccount;
            }
        }

        /// <summary>
        /// Passes the existing account info to the form, or null for a new account. On OK it
        /// converts the model; a conversion error is shown as the inner exception's message when
        /// present, then null is returned. Cancel also returns null, and the using block disposes
        /// the form.
        /// </summary>
        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            using (AccountDetailsForm detailsForm = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            { 
                if (detailsForm.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(detailsForm.Controller.Model.ToStorageAccountInfo(), StorageAccountType.GoogleDrive);
                    }
                    catch (Exception ex)
                    {
                        TaskDialogMessageBox.Show(owner, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.GoogleDrive; }
        }
    }
}
