/*
 * Ribbon toggle that shows and flips the read-only flag of the TableManager tied to the command's
 * context; it is disabled when AccountHelper reports the account as a secondary endpoint.
 */
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Commands
{
    class RibbonTableStorageToggleReadonlyCommand : RibbonTableStorageContextCommand
    {
        public override bool IsChecked(TableStorageCommandState state)
        {
            return GetInstance<TableManager>(state.Context).IsReadOnly;
        }

        public override bool IsEnabled(TableStorageCommandState state)
        {
            if (AccountHelper.IsSecondaryEndpoint(GetAccount(state)))
                return false;

            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            var manager = GetInstance<TableManager>(state.Context);
            // Inverts rather than sets, so each run flips the state that IsChecked reports.
            manager.IsReadOnly = !manager.IsReadOnly;
        }
    }
}
