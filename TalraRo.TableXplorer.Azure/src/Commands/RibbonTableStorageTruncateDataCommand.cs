using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands
{
    /// <summary>
    /// Opens the truncate dialog, which deletes the rows a query matches.
    /// </summary>
    internal class RibbonTableStorageTruncateDataCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            // The secondary endpoint is read-only.
            return !AccountHelper.IsSecondaryEndpoint(GetAccount(state));
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                var cursor = (IWaitCursor)state.Context;
                cursor.SetWaitCursor(true);
                try
                {
                    TruncateManager.TruncateData(GetOwner(state), ((ITableForm)state.Context).Account, ((ITableForm)state.Context).TableName);
                }
                finally
                {
                    cursor.SetWaitCursor(false);
                }
            }
        }
    }
}
