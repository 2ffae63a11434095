/*
 * Ribbon command that runs the current table query through the context's TableManager, and is
 * disabled while that manager is loading.
 */
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageExecuteQueryCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return !GetInstance<TableManager>(state.Context).IsLoading;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // IsEnabled is checked again, so a direct Execute call during loading does nothing.
            if (IsEnabled(state))
                GetInstance<TableManager>(state.Context).QueryData(FetchActionType.Fetch, null, true);
        }
    }
}
