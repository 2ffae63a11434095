/*
 * Shows the encryption settings dialog for one bucket. CanExecute takes the first selected item,
 * or the parent when nothing is selected, refuses it when its storage account is read-only, and
 * accepts it only when it is a BucketItem. Execute repeats that check and choice, then shows
 * EncryptionForm modally over the application window, with a wait cursor set around it.
 */
using System.Linq;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    internal class EncryptionPolicyCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // With a null or empty selection the parent stands in. A null item skips the read-only
            // test and then fails the BucketItem test, so the result is false.
            ICloudItem item = state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent;

            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is BucketItem;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                ICloudItem item = state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent;

                if (item != null)
                {
                    ApplicationHelper.SetWaitCursor(true);

                    try
                    {
                        // The cast holds because CanExecute has just confirmed the item is a
                        // BucketItem.
                        using (var encryptionForm = new EncryptionForm(((BucketItem)item).Bucket))
                        {
                            encryptionForm.ShowDialog(ApplicationHelper.Owner);
                        }
                    }
                    finally
                    {
                        // Runs in finally, so the cursor is reset even if creating or showing the
                        // form throws.
                        ApplicationHelper.SetWaitCursor(false);
                    }
                }
            }
        }
    }
}
