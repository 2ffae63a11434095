/*
 * Opens the create-folder form for a target that is either the first selected item or, with
 * nothing selected, the parent node. The target must be an account or folder whose storage account
 * is not read-only.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Commands
{
    using System.Linq;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Commands;
    using TalraRo.CloudXplorer.CloudDrive.UI;

    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // The first selected item wins over the parent; for example, selecting two folders
            // targets the first one.
            var item = state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent;

            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // A null target falls through to here and yields false, because neither type test
            // matches null.
            return item is AccountItem || item is FolderItem;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                var target = state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent;

                if (target != null)
                {
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewFolderForm(target));
                }
            }
        }
    }
}
