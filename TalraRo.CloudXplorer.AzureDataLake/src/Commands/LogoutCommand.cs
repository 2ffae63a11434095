/*
 * Signs the user out of a Data Lake account chosen as the parent node, after a yes/no
 * confirmation. Sign-out goes through a DataLakeStorage built from the account's storage account.
 * After it, the list view and then the account's hierarchy node are reset. Any failure is shown in
 * an error dialog whose text comes from ExceptionHelper, and the finally block clears the wait
 * cursor on every path.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;

using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;

namespace TalraRo.CloudXplorer.Azure.DataLake.Commands
{
    class LogoutCommand : CommandBase
    {
        /// <summary>
        /// Enabled only when the parent is an AccountItem and no child items are selected; a null
        /// Items array counts as no selection.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            return state.Parent is AccountItem && (state.Items == null || state.Items.Length == 0);
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            // Rechecks CanExecute so an ineligible state does nothing instead of failing on the
            // AccountItem cast below.
            if(CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    AccountItem item = (AccountItem)state.Parent;

                    try
                    {
                        if(TaskDialogMessageBox.Show(ApplicationHelper.Owner,
                            Properties.Resources.Signout,
                            Properties.Resources.CloudXplorer,
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            // Answering No returns early; the outer finally still clears the wait
                            // cursor.
                            return;
                        }

                        DataLakeStorage dataLakeStorage = new DataLakeStorage(item.StorageAccount);
                        await dataLakeStorage.SignOut();

                        // Both resets run only after SignOut completes, so a failed sign-out jumps
                        // to the error dialog and leaves the view as it was.
                        IoC.Resolve<IListManager>().Reset();
                        IoC.Resolve<IHierarchyManager>().ResetNode(item);
                    }
                    catch(Exception e)
                    {
                        TaskDialogMessageBox.Show(ApplicationHelper.Owner,
                            ExceptionHelper.GetExceptionMessage(e),
                            Properties.Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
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
