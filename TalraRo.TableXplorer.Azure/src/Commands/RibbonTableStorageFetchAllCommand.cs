/*
 * Ribbon command that asks the context's TableManager to fetch all remaining rows; it is enabled
 * only while no query is loading and a next partition key is still pending.
 */
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageFetchAllCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            var tableManager = GetInstance<TableManager>(state.Context);
            return !tableManager.IsLoading && !string.IsNullOrEmpty(tableManager.NextPartitionKey);
        }

        public override void Execute(TableStorageCommandState state)
        {
            // Execute re-checks the enabled state, so a click that arrives after loading started
            // or paging ended does nothing.
            if (IsEnabled(state))
            {
                var tableManager = GetInstance<TableManager>(state.Context);
                tableManager.QueryData(FetchActionType.FetchAll, null, false);
            }
        }
    }
}
