/*
 * Offers bucket creation only when the user right-clicks empty space under an account node whose
 * storage account isn't read-only, and then opens the creation form for that account.
 */
using TalraRo.CloudXplorer.BackBlaze.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.BackBlaze.Commands
{
    internal class NewBucketCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            //Right-clicking on an blank area
            if (state.Items == null || state.Items.Length == 0)
            {
                var parent = state.Parent;
                // A read-only account blocks creation even when the parent is an account node.
                if (parent != null && parent.StorageAccount.IsReadOnly) return false;
                return parent is AccountItem;
            }
            return false;
        }

        public override void Execute(CommandState state)
        {
            // Execute checks CanExecute again, so a direct call with a selection or a read-only
            // account does nothing.
            if (CanExecute(state))
            {
                var account = state.Parent;
                if (account != null)
                {
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewBucketForm(account));
                }
            }
        }
    }
}
