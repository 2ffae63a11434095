using TalraRo.CloudXplorer.BackBlaze.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.BackBlaze.Commands
{
    /// <summary>
    /// Offers a new folder from the blank area of a bucket or folder view.
    /// </summary>
    internal class NewFolderCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null || state.Items.Length == 0)
            {
                var parent = state.Parent;
                if (parent != null && parent.StorageAccount.IsReadOnly) return false;
                return parent is BucketItem || parent is FolderItem;
            }
            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewFolderForm(state.Parent));
            }
        }
    }
}
