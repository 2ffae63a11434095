/*
 * Opens the create-share form when nothing is selected and the parent is an account item;
 * read-only accounts disable the command. Execute checks CanExecute again and passes the form to
 * FormHelper with the application's handle.
 */
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Plugins;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Commands
{
    [Extension()]
    internal class NewShareCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any selection disables the command. With no selection, a read-only account returns
            // false before the type test, and a null parent reaches the is test, which yields
            // false.
            if (state.Items == null || state.Items.Length == 0)
            {
                ICloudItem item = state.Parent;
                if (item != null && item.StorageAccount.IsReadOnly)
                {
                    return false;
                }
                return item is AccountItem;
            }
            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ICloudItem item = state.Parent;
                if (item != null)
                {
                    FormHelper.ShowForm(ApplicationHelper.HandleRef, new CreateNewShareForm(item));
                }
            }
        }
    }
}
