using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands
{
    internal class RibbonTableStorageBackupCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// A backup is allowed for every account, including secondary endpoints.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                state.Context.SetWaitCursor(true);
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
}
