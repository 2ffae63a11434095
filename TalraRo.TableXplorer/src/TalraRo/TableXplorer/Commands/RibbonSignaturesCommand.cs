/*
 * Ribbon command that runs the access-signature action on the selected tree node, enabled only
 * when that node supports access signatures.
 */
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonSignaturesCommand : RibbonNodeCommand
    {
        public override bool IsEnabled(object state)
        {
            var node = GetCurrentNode();
            return node != null && node.SupportsAccessSignatures();
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // Rechecking here guards Execute calls made without IsEnabled. The node is fetched
                // again and null-checked because the selection lookup can return null.
                if (IsEnabled(state))
                {
                    var node = GetCurrentNode();
                    if (node != null)
                    {
                        node.ExecuteAccessSignatures();
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
