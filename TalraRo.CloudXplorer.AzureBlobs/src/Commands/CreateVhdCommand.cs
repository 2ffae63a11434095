/*
 * Opens the VHD creation form for the current container or folder when nothing is selected and the
 * account is writable.
 */
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class CreateVhdCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // True only with a non-null state, no selected items, and a Parent that is a container
            // or folder item on an account that is not read-only. A null Parent fails the type
            // checks.
            return state != null && (state.Items == null || state.Items.Length == 0) && (!(state.Parent != null && state.Parent.StorageAccount.IsReadOnly) && (state.Parent is ICloudContainerItem || state.Parent is ICloudFolderItem));
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                // ShowDialog blocks, so the wait cursor is only cleared once the form closes, and
                // the finally still clears it if the form throws.
                ApplicationHelper.SetWaitCursor(true);

                try
                {
                    using (CreateVhdForm form = new CreateVhdForm(state.Parent))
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
