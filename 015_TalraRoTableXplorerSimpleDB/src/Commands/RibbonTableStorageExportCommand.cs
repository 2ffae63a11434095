using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageExportCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                // The wait cursor shows for the whole export; finally clears it even when the
                // export throws.
                state.Context.SetWaitCursor(true);

                try
                {
                    FileExportManager.PerformExport(GetOwner(state), state.Context.Account, state.Context.TableName);
                }
                finally
                {
                    state.Context.SetWaitCursor(false);
                }
            }
        }
    }
}
