/*
 * Signs out of a Google Drive account from the account node. After a Yes/No confirmation it calls
 * SignOut on a GoogleDriveStorage built for the account's StorageAccount, then resets that node in
 * the hierarchy manager, and shows any failure in an error dialog instead of letting it escape.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.Commands
{
    internal class LogoutCommand : CommandBase
    {
        /// <summary>
        /// Enabled only on an account node with nothing selected under it; a null Items array and
        /// an empty one both count as no selection.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            return state.Parent is AccountItem && (state.Items == null || state.Items.Length == 0);
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (this.CanExecute(state))
            {
                // The outer finally restores the cursor, so it is reset on the early return for No
                // as well as after an error.
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    AccountItem item = (AccountItem)state.Parent;
                    try
                    {
                        DialogResult result = TaskDialogMessageBox.Show(ApplicationHelper.Owner, Resources.SignOut, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                        if (result != DialogResult.Yes)
                        {
                            return;
                        }

                        GoogleDriveStorage storage = new GoogleDriveStorage(item.StorageAccount);
                        await storage.SignOut();
                        // Runs only after SignOut completes without throwing, so a failed sign-out
                        // leaves the node as it was.
                        IoC.Resolve<IHierarchyManager>().ResetNode(item);
                    }
                    catch (Exception exception)
                    {
                        TaskDialogMessageBox.Show(ApplicationHelper.Owner, ExceptionHelper.GetExceptionMessage(exception), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
