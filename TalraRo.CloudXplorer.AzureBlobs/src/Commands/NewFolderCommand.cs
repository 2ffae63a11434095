/*
 * Enables folder creation when a container or folder on a writable account is the current location
 * and no items are selected. It then opens the new folder form for that parent.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.UI;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null || state.Items.Length == 0)
            {
                var parent = state.Parent;

                if (parent != null && parent.StorageAccount.IsReadOnly)
                {
                    return false;
                }

                // Requires the concrete ContainerItem or FolderItem types, not the ICloud
                // interfaces that the blob creation commands accept.
                return parent is ContainerItem || parent is FolderItem;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ICloudItem parent = state.Parent;

                if (parent != null)
                {
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewFolderForm(parent));
                }
            }
        }
    }
}
