/*
 * Signs the user out of the CloudDrive account that is the current parent node, after asking for
 * confirmation. On success it clears the item list and resets that account's node in the hierarchy
 * so cached contents are dropped. Any failure is shown to the user in an error dialog and is not
 * rethrown.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Commands
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Commands;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.CloudDrive.Helpers;
    using TalraRo.CloudXplorer.CloudDrive.Infrastructure;

    internal class LogoutCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Enabled only when an account node is the parent and nothing is selected in it; a
            // null or empty Items array both count as no selection.
            return state.Parent is AccountItem && (state.Items == null || state.Items.Length == 0);
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (this.CanExecute(state))
            {
                // The wait cursor is set before the confirmation dialog, so the finally block also
                // restores it when the user answers No and the method returns early.
                ApplicationHelper.SetWaitCursor(true);

                try
                {
                    var accountItem = (AccountItem)state.Parent;

                    try
                    {
                        if (TaskDialogMessageBox.Show(ApplicationHelper.Owner, Properties.Resources.Signout, Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            return;
                        }

                        await new CloudDriveStorage(accountItem.StorageAccount).SignOut();

                        // Reset runs only after SignOut completes, so if sign-out throws, the list
                        // and tree keep their current state.
                        IoC.Resolve<IListManager>().Reset();
                        IoC.Resolve<IHierarchyManager>().ResetNode(accountItem);
                    }
                    catch (Exception e)
                    {
                        // Errors are turned into a readable message through ExceptionHelper, which
                        // prefers the service's own error text.
                        TaskDialogMessageBox.Show(ApplicationHelper.Owner, ExceptionHelper.GetExceptionMessage(e), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
