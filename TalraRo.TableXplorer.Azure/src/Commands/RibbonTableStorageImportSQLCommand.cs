/*
 * Ribbon command that imports SQL data into the table shown in the context's table form. It is
 * disabled when the context's account is a secondary endpoint. Executing it passes the owner
 * window, account and table name to the import manager, wrapped in a wait cursor that a finally
 * block restores.
 */
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageImportSQLCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            // On a secondary-endpoint account Execute finds the command disabled and skips the
            // import entirely.
            if (AccountHelper.IsSecondaryEndpoint(GetAccount(state)))
                return false;

            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    // state.Context must implement both ITableForm and IWaitCursor, otherwise the
                    // casts throw InvalidCastException before or during the import.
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
