/*
 * Shows the lifecycle configuration dialog for one bucket. The item is the first selected item, or
 * the parent when nothing is selected. It is refused when its storage account is read-only and
 * accepted only when it is a BucketItem. Execute repeats that check, then shows LifecycleForm
 * modally with a wait cursor set around it.
 */
using System.Linq;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    internal class LifecycleConfigCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // A null item passes the read-only test untouched and then fails the BucketItem test,
            // giving false.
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
                        // The cast holds because CanExecute has just confirmed a BucketItem. The
                        // using block disposes the form after the dialog closes.
                        using (var config = new LifecycleForm(((BucketItem)item).Bucket))
                        {
                            config.ShowDialog(ApplicationHelper.Owner);
                        }
                    }
                    finally
                    {
                        // In finally, so the cursor is reset even when the form throws.
                        ApplicationHelper.SetWaitCursor(false);
                    }
                }
            }
        }
    }
}
