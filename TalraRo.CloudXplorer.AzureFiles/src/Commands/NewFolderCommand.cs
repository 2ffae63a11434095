/*
 * Offers folder creation inside an Azure Files share or folder. The command is available only when
 * nothing is selected and the parent is a share or folder item on a writable account. Running it
 * opens a creation form for that parent.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Commands
{
    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any selected item disables the command, and a null item array counts as no
            // selection.
            if (state.Items != null && state.Items.Length != 0) return false;

            var parent = state.Parent;

            if (parent != null && parent.StorageAccount.IsReadOnly)
                return false;

            return (parent is ShareItem) || (parent is FolderItem);
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                var parent = state.Parent;

                if (parent != null)
                {
                    var form = new CreateNewFolderForm(parent);
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
                }
            }
        }
    }
}
