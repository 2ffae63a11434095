/*
 * Opens the storage manager's properties view for the current selection, showing a wait cursor
 * while it runs. The tree's selected item is used when the tree has focus; otherwise the list
 * selection is used. Availability is decided by the first candidate item and its account type.
 */
using System;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonPropertiesCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonProperties; }
        }

        public override bool CanExecute()
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanShowProperties(item);
                }
            }

            // Reached when the tree is unfocused or has no selection, so the button can be enabled
            // from the list selection.
            var items = IoC.Resolve<ListManager>().SelectedItems;
            if (items.Length > 0)
            {
                var item = items[0];
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanShowProperties(item);
            }

            return false;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);

            try
            {
                ICloudItem[] items = null;
                // Unlike CanExecute, a focused tree with no selection leaves items null, and
                // nothing is shown; the list is read only when the tree lacks focus.
                if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
                {
                    var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                    if (item != null)
                    {
                        items = new ICloudItem[] { item };
                    }
                }
                else
                {
                    items = IoC.Resolve<ListManager>().SelectedItems;
                }

                if ((items != null) && (items.Length > 0))
                {
                    // The account type of the first item picks the manager for the whole set.
                    IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).ShowProperties(ApplicationHelper.HandleRef, items);
                }
            }
            finally
            {
                // Runs even if ShowProperties throws, so the wait cursor is always cleared.
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
