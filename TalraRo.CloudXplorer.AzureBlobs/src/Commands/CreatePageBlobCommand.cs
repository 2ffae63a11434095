/*
 * Enables page blob creation in a writable container or folder when no items are selected. It
 * opens the page blob form for that location as a modal dialog while the wait cursor is shown.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.UI;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class CreatePageBlobCommand : CommandBase
    {
        /// <summary>
        /// Returns true only when state is non-null, Items is null or empty, and Parent is a
        /// container or folder item on an account that is not read-only.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Items == null || state.Items.Length == 0)
                {
                    if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                    {
                        return false;
                    }

                    return state.Parent is ICloudContainerItem || state.Parent is ICloudFolderItem;
                }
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
                    // Execute repeats the CanExecute test before it opens the form. The cursor is
                    // cleared in finally whether or not the dialog throws.
                    using (var form = new CreatePageBlobForm(state.Parent))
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
