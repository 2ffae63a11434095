/*
 * Runs the SQL import for the current table through SqlImportManager.PerformImport, with the owner
 * window and the account and table name taken from the context cast to ITableForm. IsEnabled
 * always returns true, and the wait cursor is reset in a finally block even when the import
 * throws.
 */
namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageImportSQLCommand : RibbonTableStorageContextCommand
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
                try
                {
                    SqlImportManager.PerformImport(GetOwner(state), ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName);
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
