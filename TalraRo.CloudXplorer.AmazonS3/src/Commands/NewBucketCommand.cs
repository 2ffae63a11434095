using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    /// <summary>
    /// Offers bucket creation from the blank area of an account view.
    /// </summary>
    internal class NewBucketCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null || state.Items.Length == 0)
            {
                var parent = state.Parent;
                if (parent != null && parent.StorageAccount.IsReadOnly) return false;
                return parent is AccountItem;
            }
            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewBucketForm(state.Parent));
            }
        }
    }
}
