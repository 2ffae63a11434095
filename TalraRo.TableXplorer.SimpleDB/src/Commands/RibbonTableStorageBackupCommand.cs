/*
 * Ribbon command that backs up the storage account of the current table form while a wait cursor
 * shows, and it is always enabled. The state's context must implement both IWaitCursor and
 * ITableForm, since it is cast to each.
 */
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
            if (!IsEnabled(state))
                return;

            ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
            // The finally block restores the normal cursor even when the backup throws.
            try
            {
                FileExportManager.PerformBackup(GetOwner(state), ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account);
            }
            finally
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
            }
        }
    }
}
