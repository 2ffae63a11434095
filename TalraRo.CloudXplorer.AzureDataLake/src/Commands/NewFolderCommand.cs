/*
 * Opens the create-folder form for the first selected item, or for the parent when nothing is
 * selected, provided that target is an account or folder item in a storage account that is not
 * read-only.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

using TalraRo.CloudXplorer.Azure.DataLake.UI;

using System.Linq;

namespace TalraRo.CloudXplorer.Azure.DataLake.Commands
{
    class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Target rule: with a selection the first selected item wins, otherwise the parent;
            // Execute repeats the same rule, so the checked item and the form's item are the same.
            var item = (state.Items != null && state.Items.Length > 0) ? state.Items.FirstOrDefault() : state.Parent;

            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return (item is AccountItem || item is FolderItem);
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                var item = (state.Items != null && state.Items.Length > 0) ? state.Items.FirstOrDefault() : state.Parent;

                if (item != null)
                {
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewFolderForm(item));
                }
            }
        }
    }
}
