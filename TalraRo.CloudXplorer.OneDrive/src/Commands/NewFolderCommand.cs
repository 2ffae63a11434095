/*
 * Opens the create-folder form for the first selected item, or for the parent when nothing is
 * selected. CanExecute and Execute choose the item the same way, and the command is refused on
 * read-only accounts and for anything other than an account or folder.
 */
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.UI;

namespace TalraRo.CloudXplorer.OneDrive.Commands
{
    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            var item = (state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent);

            // A null item skips the read-only check and then fails the type test below.
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is AccountItem || item is FolderItem;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                var item = (state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent);
                if (item != null)
                {
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewFolderForm(item));
                }
            }
        }
    }
}
