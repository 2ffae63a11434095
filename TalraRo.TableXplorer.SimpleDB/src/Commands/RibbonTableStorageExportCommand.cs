/*
 * Ribbon command that exports the current table to a file: it shows a wait cursor, passes the
 * owner window, account and table name to FileExportManager.PerformExport, then restores the
 * cursor. state.Context must implement both IWaitCursor and ITableForm, or the casts throw.
 */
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
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);

                // The finally block restores the normal cursor even when the export throws.
                try
                {
                    FileExportManager.PerformExport(GetOwner(state), ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName);
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
