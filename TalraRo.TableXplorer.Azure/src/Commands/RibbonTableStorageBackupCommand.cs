/*
 * Ribbon command that backs up the current account and is always enabled. Executing it shows the
 * wait cursor on the context and passes the owner window and the table form's account to the
 * export manager.
 */
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageBackupCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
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
}
