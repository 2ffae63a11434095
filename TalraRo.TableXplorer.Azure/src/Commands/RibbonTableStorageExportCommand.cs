/*
 * Ribbon command that exports the current form's table, passing the owner window, account and
 * table name to the file export manager. The wait cursor stays on during the export and is reset
 * in finally, even if the export throws.
 */
namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageExportCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// There is no secondary-endpoint or selection check, so export is offered in every state.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            // Always enabled.
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (this.IsEnabled(state))
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    FileExportManager.PerformExport(this.GetOwner(state), ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName);
                }
                finally
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
