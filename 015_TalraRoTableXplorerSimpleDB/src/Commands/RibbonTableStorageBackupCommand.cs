using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageBackupCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // IsEnabled is always true here; the check keeps the same guard as other commands.
            if (!IsEnabled(state))
                return;

            state.Context.SetWaitCursor(true);
            // The finally block restores the cursor even when the backup throws.
            try
            {
                FileExportManager.PerformBackup(GetOwner(state), state.Context.Account);
            }
            finally
            {
                state.Context.SetWaitCursor(false);
            }
        }
    }
}
