/*
 * Shows a shared access signature form for the current table under a wait cursor, but only when
 * the table's account is a StorageAccountInfo that was not itself opened through shared access.
 */
namespace TalraRo.TableXplorer.Azure.Commands
{
    using TalraRo.TableXplorer.Azure.UI;
    using TalraRo.TableXplorer.Common;

    class RibbonTableStorSharedAccessSignaturesCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            // The context must implement ITableForm; any other context makes this cast throw
            // instead of returning false.
            var account = ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account;

            // Only key-based accounts can create signatures; emulator accounts and accounts
            // connected through a signature are excluded.
            return account.AccountInfo is StorageAccountInfo && !((StorageAccountInfo)account.AccountInfo).IsSharedAccess;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // IsEnabled is checked again so a direct call on a disabled command does nothing.
            if (this.IsEnabled(state))
            {
                // The wait cursor is always reset, even if the form throws.
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    // The account and table name both come from the same ITableForm context.
                    var form = new TableSharedAccessSignatureForm(((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName, null, null, null, null);
                    // The form is parented to the handle that GetOwnerHandleRef takes from the
                    // state.
                    FormHelper.ShowForm(this.GetOwnerHandleRef(state), form);
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
