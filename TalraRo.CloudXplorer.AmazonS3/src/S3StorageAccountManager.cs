/*
 * Supplies the Amazon S3 entry for account management: a display name, the account type, and a
 * dialog for creating or editing an account. It is exported through MEF with AccountType metadata.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Export(typeof(IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public class S3StorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get { return Resources.AmazonS3Account; }
        }

        /// <summary>
        /// Opens the details form, prefilled from acc when one is given. On OK it returns a new
        /// StorageAccount built from the form's model and leaves acc unchanged. If building the
        /// account info throws, the inner exception's message, or the exception's own, is shown and
        /// null is returned, as it is on cancel.
        /// </summary>
        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            using (AccountDetailsForm form = new AccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(form.Controller.Model.ToStorageAccountInfo(), StorageAccountType.AmazonS3);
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
            get { return StorageAccountType.AmazonS3; }
        }
    }
}
