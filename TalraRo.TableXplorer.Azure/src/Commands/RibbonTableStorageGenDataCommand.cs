/*
 * Ribbon command that fills the open table with generated data; it is disabled when the selected
 * account is a secondary endpoint.
 */
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands {
    class RibbonTableStorageGenDataCommand : RibbonTableStorageContextCommand {
        public override bool IsEnabled(TableStorageCommandState state) {
            if (AccountHelper.IsSecondaryEndpoint(GetAccount(state))) {
                return false;
            }
            return true;
        }

        public override void Execute(TableStorageCommandState state) {
            // Rechecks IsEnabled, so a call that skips the ribbon's enabled state still does
            // nothing for a secondary endpoint.
            if (IsEnabled(state)) {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                try {
                    GenManager.GenerateData(GetOwner(state), ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName);
                }
                finally {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
