/*
 * Opens the trash form for an account when the account node itself is the context, nothing is
 * selected under it and the account is not read-only.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.GoogleDrive.UI;

namespace TalraRo.CloudXplorer.GoogleDrive.Commands
{
    internal class TrashCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // The is test fails for a null or non-account Parent before StorageAccount is read,
            // but state itself must be non-null here.
            if (state.Parent is AccountItem && !state.Parent.StorageAccount.IsReadOnly)
            {
                if (state.Items == null || state.Items.Length == 0)
                {
                    return true;
                }
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                AccountItem item = (AccountItem)state.Parent;
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    TrashForm form = new TrashForm(item.StorageAccount);
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
