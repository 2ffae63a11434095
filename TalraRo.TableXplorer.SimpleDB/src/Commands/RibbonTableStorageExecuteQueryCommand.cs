using TalraRo.TableXplorer.SimpleDB.Infrastructure;

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    internal class RibbonTableStorageExecuteQueryCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return !GetInstance<TableManager>(state.Context).IsLoading;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // A new query starts from its first page and replaces the rows shown.
            if (IsEnabled(state))
                GetInstance<TableManager>(state.Context).QueryData(FetchActionType.FetchFirst, null, true);
        }
    }
}
