/*
 * Ribbon command that opens the current node's properties. It is enabled only when a node exists
 * and reports that it can show them, and Execute repeats that check under a wait cursor.
 */
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Hierarchy;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonPropertiesCommand : RibbonNodeCommand
    {
        public override bool IsEnabled(object state)
        {
            var node = GetCurrentNode();
            return node != null && node.CanShowProperties();
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                if (IsEnabled(state))
                {
                    var node = GetCurrentNode();
                    if (node != null)
                    {
                        node.ExecuteShowProperties();
                    }
                }
            }
            finally
            {
                // This is in finally so the cursor comes back even if showing properties throws.
                ApplicationHelper.SetWaitCursor(false);
            }      
        }
    }
}
