/*
 * Signs the user out of a OneDrive account when an account node is selected and no child items are
 * chosen. ExecuteAsync checks CanExecute again and shows a wait cursor. It asks for Yes/No
 * confirmation, calls SignOut on a storage wrapper built from the account's StorageAccount, then
 * resets the item list and the account's tree node. Any failure appears in an error dialog instead
 * of propagating. The finally block clears the wait cursor on every path, including the early
 * return when the user declines.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;

namespace TalraRo.CloudXplorer.OneDrive.Commands
{
    internal class LogoutCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return state.Parent is AccountItem && (state.Items == null || state.Items.Length == 0);
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);

                try
                {
                    AccountItem item = (AccountItem)state.Parent;

                    try
                    {
                        if (TaskDialogMessageBox.Show(ApplicationHelper.Owner, Properties.Resources.Signout, Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                            return;

                        await new OneDriveStorage(item.StorageAccount).SignOut();

                        // The list and tree are reset only after SignOut completes, so a failed
                        // sign-out leaves them as they were.
                        IoC.Resolve<IListManager>().Reset();
                        IoC.Resolve<IHierarchyManager>().ResetNode(item);
                    }
                    catch (Exception e)
                    {
                        TaskDialogMessageBox.Show(ApplicationHelper.Owner, Helpers.ExceptionHelper.GetExceptionMessage(e), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
