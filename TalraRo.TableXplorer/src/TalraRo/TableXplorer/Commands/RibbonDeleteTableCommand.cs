/*
 * Delete command that is shown only when the current node can be deleted and is a
 * StorageAccountTableNode of a WindowsAzure or WindowsAzureDevStorage account. Because each
 * account has one Type, this command and the domain variant never show for the same node.
 */
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Hierarchy;
using StorageAccountType = TalraRo.TableXplorer.Common.Storage.StorageAccountType;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonDeleteTableCommand : RibbonDeleteCommand
    {
        public override bool IsVisible(object state)
        {
            var node = GetCurrentNode();
            if (node != null && node.CanExecuteDelete())
            {
                var tableNode = node.As<StorageAccountTableNode>();
                if (tableNode != null)
                {
                    return tableNode.StorageAccount.Type == StorageAccountType.WindowsAzure ||
                           tableNode.StorageAccount.Type == StorageAccountType.WindowsAzureDevStorage;
                }
            }

            return false;
        }
    }
}
