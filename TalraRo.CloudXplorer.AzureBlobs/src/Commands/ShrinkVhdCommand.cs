/*
 * Opens the shrink form for one selected VHD page blob. Eligibility matches the expand command: a
 * single writable BlobItem of type PageBlob whose name ends in ".vhd", ignoring case. Execute
 * shows the form modally under a wait cursor.
 */
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class ShrinkVhdCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any null state, non-blob item, block or append blob, other file extension, or
            // read-only account makes the command unavailable.
            if (state != null && state.Items != null && state.Items.Length == 1)
            {
                BlobItem blob = state.Items[0] as BlobItem;
                return blob != null && !blob.StorageAccount.IsReadOnly &&
                    blob.Blob.Properties.BlobType == BlobType.PageBlob &&
                    blob.Name.EndsWith(".vhd", System.StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);

                try
                {
                    // The form gets the selected item and is disposed when its modal dialog
                    // closes, before the wait cursor is cleared.
                    using (ShrinkVhdForm form = new ShrinkVhdForm(state.Items[0]))
                    {
                        form.ShowDialog(ApplicationHelper.Owner);
                    }
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
