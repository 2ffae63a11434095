/*
 * Ribbon command that deletes the current hierarchy node. It is enabled only when a node exists
 * and reports that it can be deleted, and the table and domain delete commands inherit this
 * behaviour.
 */
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Hierarchy;
using StorageAccountType = TalraRo.TableXplorer.Common.Storage.StorageAccountType;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonDeleteCommand : RibbonNodeCommand
    {
        public override bool IsEnabled(object state)
        {
            var node = GetCurrentNode();
            return node != null && node.CanExecuteDelete();
        }   

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // This checks again because the selection or the node's state may have changed
                // since the ribbon last asked IsEnabled.
                if (IsEnabled(state))
                {                
                    var node = GetCurrentNode();
                    if (node != null)
                    {
                        node.ExecuteDelete();
                    }
                }            
            }
            finally
            {
                // This is in finally so the wait cursor is turned off even when ExecuteDelete
                // throws.
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
