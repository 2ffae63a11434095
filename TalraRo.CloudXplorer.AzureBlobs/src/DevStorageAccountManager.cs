/*
 * Edits development-storage accounts through a details dialog, exported for the dev storage
 * account type. It returns a new StorageAccount built from the dialog model when the user
 * confirms. It returns null when the dialog is cancelled or the model produces a malformed URI.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [global::System.ComponentModel.Composition.Export(typeof(IStorageAccountManager))]
	[ExportMetadata("AccountType", StorageAccountType.AzureDevStorage)]
	public class DevStorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get { return Resources.AzureBlobsDevStorageAccount; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // A null account opens the form with no existing info, which is the create-new case.
            using (var form = new DevStorageAccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(
                            form.Controller.Model.ToStorageAccountInfo(), StorageAccountType.AzureDevStorage);
                    }
                    catch (UriFormatException e)
                    {
                        // The inner exception's message is shown when there is one, since it may
                        // be more specific than the wrapper's.
                        TaskDialogMessageBox.Show(owner, (e.InnerException ?? e).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }

            // The caller receives null both on cancel and after a shown URI error.
            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.AzureDevStorage; }
        }
    }
}
