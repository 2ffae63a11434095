/*
 * Starts in-place label editing on the tree node or list item, depending on which control has
 * focus. Enabling needs the storage manager to allow renaming. In the list, exactly one item must
 * be selected.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonRenameCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonRename; }
        }

        public override bool CanExecute()
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanRename(item);
                }
            }

            var items = IoC.Resolve<ListManager>().SelectedItems;
            // A multi-item list selection disables renaming even when each item could be renamed.
            return (items.Length == 1) && IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).CanRename(items[0]);
        }

        public override void Execute()
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    // The tree node is looked up from the item; if no node is found, nothing
                    // happens.
                    var node = IoC.Resolve<HierarchyManager>().FindNode(item, true);
                    if (node != null)
                    {
                        node.BeginEdit();
                    }
                }
            }
            else
            {
                // Editing targets the focused list item, not the selection that CanExecute
                // checked.
                if (IoC.Resolve<ListManager>().ListView.FocusedItem != null)
                {
                    // WinForms requires LabelEdit to be true before ListViewItem.BeginEdit, so it
                    // is turned on first.
                    IoC.Resolve<ListManager>().ListView.LabelEdit = true;
                    IoC.Resolve<ListManager>().ListView.FocusedItem.BeginEdit();
                }
            }
        }
    }
}
