/*
 * Ribbon command that imports a file into the table the current context shows, and is disabled
 * when the context's account is on its secondary endpoint.
 */
namespace TalraRo.TableXplorer.Azure.Commands
{
    using TalraRo.TableXplorer.Azure.Helpers;

    class RibbonTableStorageImportCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            if (AccountHelper.IsSecondaryEndpoint(this.GetAccount(state)))
            {
                return false;
            }

            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // Execute checks IsEnabled again, so a direct call is also refused for a
            // secondary-endpoint account.
            if (this.IsEnabled(state))
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                // state.Context must implement both IWaitCursor and ITableForm. The finally clears
                // the wait cursor even when the import throws.
                try
                {
                    FileImportManager.PerformImport(this.GetOwner(state), ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName);
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
