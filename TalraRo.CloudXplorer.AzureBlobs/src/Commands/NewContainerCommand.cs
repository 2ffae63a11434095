/*
 * Lets the user create a container when an account node is the current location and nothing is
 * selected, by showing the new container form through FormHelper.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.UI;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class NewContainerCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any selection disables the command. With no selection, a writable AccountItem parent
            // is required; a null parent fails the is-check.
            if (state.Items == null || state.Items.Length == 0)
            {
                var parent = state.Parent;

                if (parent != null && parent.StorageAccount.IsReadOnly)
                {
                    return false;
                }

                return parent is AccountItem;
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
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewContainerForm(parent));
                }
            }
        }
    }
}
