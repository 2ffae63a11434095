/*
 * Base for ribbon commands that act on the tree node selected in the active group.
 */
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Hierarchy;
using TalraRo.TableXplorer.Infrastructure;

namespace TalraRo.TableXplorer.Commands
{
    internal abstract class RibbonNodeCommand : CommandBase
    {
        protected CustomTreeListNode GetCurrentNode()
        {
            var uiManager = TalraRo.TableXplorer.Common.IoC.Resolve<UIManager>();
            var activeGroup = uiManager.ActiveGroup;

            // The group's Tag is expected to hold its hierarchy manager. With no active group or
            // no manager the result is null.
            var treeListManager = activeGroup == null ? null : (StorageAccountHierarchyManager)activeGroup.Tag;
            return treeListManager == null ? null : treeListManager.SelectedNode;
        }
    }
}
