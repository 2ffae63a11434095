using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageFetchMoreCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// Enabled only when no load is running and a continuation partition key shows more rows
        /// remain.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            var tableManager = GetInstance<TableManager>(state.Context);
            return !tableManager.IsLoading && !string.IsNullOrEmpty(tableManager.NextPartitionKey);
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                // Appends the next page to the rows already loaded.
                GetInstance<TableManager>(state.Context).QueryData(FetchActionType.Append, null, false);
            }
        }
    }
}
