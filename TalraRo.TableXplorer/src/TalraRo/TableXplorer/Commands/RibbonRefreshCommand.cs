/*
 * Ribbon command that refreshes the selected tree node when that node reports it can refresh,
 * showing a wait cursor meanwhile.
 */
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonRefreshCommand : RibbonNodeCommand
    {
        public override bool IsEnabled(object state)
        {
            var node = GetCurrentNode();
            return node != null && node.CanExecuteRefresh();
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // Execute rechecks the enabled state itself, so a call made without a prior
                // IsEnabled check does nothing on an unsuitable node.
                if (IsEnabled(state))
                {
                    var node = GetCurrentNode();
                    if (node != null)
                    {
                        node.ExecuteRefresh();
                    }
                }
            }
            finally
            {
                // The cursor is restored even if the refresh throws.
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
