using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands {
    class RibbonTableStorageGenDataCommand : RibbonTableStorageContextCommand {
        /// <summary>
        /// Generation is blocked against a secondary endpoint, since data is written to the table.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state) {
            if (AccountHelper.IsSecondaryEndpoint(GetAccount(state))) {
                return false;
            }
            return true;
        }

        public override void Execute(TableStorageCommandState state) {
            // Checks again here because Execute can be invoked without the UI having checked
            // IsEnabled first.
            if (IsEnabled(state)) {
                state.Context.SetWaitCursor(true);
                try {
                    GenManager.GenerateData(GetOwner(state), state.Context.Account, state.Context.TableName);
                }
                finally {
                    state.Context.SetWaitCursor(false);
                }
            }
        }
    }
}
