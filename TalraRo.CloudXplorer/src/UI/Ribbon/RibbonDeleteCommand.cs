/*
 * Deletes the current selection through the storage manager for the item's account type. The
 * tree's selected item wins while the tree has focus; otherwise, or when the tree has nothing
 * selected, the list selection is used. A preference can block deletion and show a warning
 * instead.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonDeleteCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonDelete; }
        }

        public override bool CanExecute()
        {
            // A focused tree with no selected item falls through to the list check below.
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanDelete(item);
                }
            }

            // Only the first selected item is tested, and its account type picks the storage
            // manager.
            var items = IoC.Resolve<ListManager>().SelectedItems;
            if (items.Length > 0)
            {
                var item = items[0];
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanDelete(item);
            }

            return false;
        }

        public override void Execute()
        {
            // The hidden-items display setting is passed on as the advanced-delete flag.
            var doAdvancedDelete = IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems;

            ICloudItem[] items;
            // The same tree-first, list-fallback order as CanExecute, so the button state matches
            // what gets deleted.
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    if (IoC.Resolve<IPreferenceManager>().Preferences.DisableObjectDelete)
                    {
                        TaskDialogMessageBox.Show(ApplicationHelper.Owner, Resources.ObjectDeletionDisabled, Resources.CloudXplorer, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    }
                    else
                    {
                        IoC.Resolve<IStorageManager>(item.StorageAccount.Type).DeleteAsync(ApplicationHelper.HandleRef, new[] { item }, true, doAdvancedDelete);
                    }

                    // Returns whether the delete ran or was blocked, so the list selection is
                    // never used while a tree item is selected and focused.
                    return;
                }
            }

            items = IoC.Resolve<ListManager>().SelectedItems;
            if (items.Length > 0)
            {
                if (IoC.Resolve<IPreferenceManager>().Preferences.DisableObjectDelete)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, Resources.ObjectDeletionDisabled, Resources.CloudXplorer, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                }
                else
                {
                    // The manager is resolved from the first item's account type, but the whole
                    // selection is passed to it.
                    IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).DeleteAsync(ApplicationHelper.HandleRef, items, true, doAdvancedDelete);
                }
            }
        }
    }
}
