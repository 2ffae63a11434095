/*
 * Ribbon command that cancels a table query while it runs. It is enabled only while the context's
 * table manager reports loading, and executing it asks that manager to abort.
 */
namespace TalraRo.TableXplorer.Azure.Commands
{
    using TalraRo.TableXplorer.Azure.Infrastructure;
    using TalraRo.TableXplorer.Common.UI;

    internal class RibbonTableStorageAbortQueryCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            var tableManager = this.GetInstance<TableManager>(state.Context);
            return tableManager.IsLoading;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // Checks enablement again, so a call after loading has finished does nothing.
            if (this.IsEnabled(state))
            {
                var tableManager = this.GetInstance<TableManager>(state.Context);
                tableManager.Abort();
            }
        }
    }
}
