/*
 * Ribbon command that runs data generation for the table open in the current context, passing the
 * owner window, the account and the table name to GenManager while a wait cursor is shown.
 */
namespace TalraRo.TableXplorer.SimpleDB.Commands
{    
    using TalraRo.TableXplorer.Common.UI;

    internal class RibbonTableStorageGenDataCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (this.IsEnabled(state))
            {
                ((IWaitCursor)state.Context).SetWaitCursor(true);

                // The finally block clears the wait cursor even if generation throws.
                // state.Context must implement both IWaitCursor and ITableForm, or the casts
                // throw.
                try
                {
                    GenManager.GenerateData(this.GetOwner(state), ((ITableForm)state.Context).Account, ((ITableForm)state.Context).TableName);
                }
                finally
                {
                    ((IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
