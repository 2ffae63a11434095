/*
 * Opens the account shared access signature dialog for the selected storage account. CanExecute
 * requires the parent to be an AccountItem whose info is a StorageAccountInfo not opened through
 * shared access. Execute checks this again before it shows the modal form under a wait cursor.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using System;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class AccountSignaturesCommand : CommandBase
    {
        /// <summary>
        /// Returns false when Parent is null, is not an AccountItem, has dev storage info, or is
        /// itself a shared access account.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state.Parent != null)
            {
                var accountItem = state.Parent as AccountItem;

                if (accountItem != null)
                {
                    var info = accountItem.StorageAccount.AccountInfo;

                    return info is StorageAccountInfo && !((StorageAccountInfo)info).IsSharedAccess;
                }
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    // The cast depends on the CanExecute check just above. If the form throws, the
                    // finally block still clears the wait cursor.
                    using (var form = new AccountSharedAccessSignatureForm((AccountItem)state.Parent))
                    {
                        form.ShowDialog(ApplicationHelper.Owner);
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
