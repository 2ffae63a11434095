/*
 * Opens a form to create a folder under the first selected item, or under the current parent when
 * nothing is selected, as long as that target is an account or folder on a writable account.
 */
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.GoogleDrive.UI;

namespace TalraRo.CloudXplorer.GoogleDrive.Commands
{
    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // A null target skips the read-only check and then fails both type tests, so the
            // command is disabled.
            var parent = state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent;
            if (parent != null && parent.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return parent is AccountItem || parent is FolderItem;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                var parent = state.Items != null && state.Items.Length > 0 ? state.Items.FirstOrDefault() : state.Parent;
                if (parent != null)
                {
                    CreateNewFolderForm form = new CreateNewFolderForm(parent);
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
                }
            }
        }
    }
}
