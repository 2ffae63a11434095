/*
 * Offers a command that opens the account shared access signature dialog. The command is enabled
 * only when its parent is an account item whose account info is a StorageAccountInfo with
 * IsSharedAccess off. Execute checks CanExecute again and shows the wait cursor while the modal
 * dialog is built and shown. It ignores any exception from the dialog and always clears the wait
 * cursor in finally.
 */
using System;
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Plugins;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Commands
{
    [Extension()]
    internal class AccountSignaturesCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Parent != null)
            {
                var item = state.Parent as AccountItem;
                if (item != null)
                {
                    // CanExecute returns false for account info of any other type, and for an
                    // account connected with IsSharedAccess set.
                    return item.StorageAccount.AccountInfo is StorageAccountInfo && !((StorageAccountInfo)item.StorageAccount.AccountInfo).IsSharedAccess;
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
                    // The cast holds because CanExecute has just confirmed that Parent is an
                    // AccountItem; the using block disposes the form once the modal dialog closes.
                    using (var dialog = new AccountSharedAccessSignatureForm((AccountItem)state.Parent))
                    {
                        dialog.ShowDialog(ApplicationHelper.Owner);
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
