/*
 * Delete command that is shown only when the current node can be deleted and is a
 * StorageAccountTableNode of an AmazonSimpleDB account. Enabling and deleting come unchanged from
 * RibbonDeleteCommand.
 */
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Hierarchy;
using StorageAccountType = TalraRo.TableXplorer.Common.Storage.StorageAccountType;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonDeleteDomainCommand : RibbonDeleteCommand
    {
        public override bool IsVisible(object state)
        {
            var node = GetCurrentNode();
            if (node != null && node.CanExecuteDelete())
            {
                var tableNode = node.As<StorageAccountTableNode>();
                if (tableNode != null)
                {
                    // Any other account type, or a node of another kind, hides the command.
                    return tableNode.StorageAccount.Type == StorageAccountType.AmazonSimpleDB;
                }
            }

            return false;
        }
    }
}
