/*
 * Builds the tree view's context menu in a fixed order. Expand, collapse and add-to-favorites come
 * first, then copy and cut. Entries supplied by the item come next, followed by delete and rename,
 * and properties comes last, with breaks between the groups. Item-specific entries come from
 * IContextMenuBehavior. When there is no parent, the first item supplies them and is passed null
 * for items. Otherwise the parent supplies them and receives the items. A null entry becomes a
 * separator, and a container with children becomes a nested group.
 */
using System.Windows.Forms;
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Infrastructure.Commands;


namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
    [Export]
    internal class TreeViewContextMenu : ContextMenuBase
    {
        protected override void BuildMenuItems(ICloudItem parent, ICloudItem[] items, Keys modifierKeys)
        {
            // Expand and Collapse are both marked Default, and neither is marked to force a
            // submenu.
            AddMenuItem(new ExpandMenuItemCommand
            {
                Text = UI.Properties.Menus.Expand,
                Default = true
            }, false);

            AddMenuItem(new MenuItemCommand<CollapseNodeCommand>
            {
                Text = UI.Properties.Menus.Collapse,
                Default = true,
                CanHide = true
            }, false);

            AddMenuItem(new MenuItemCommand<AddFavoriteCommand>
            {
                Text = UI.Properties.Menus.AddFavorites,
                CanHide = true
            }, false);

            AddBreak();

            AddMenuItem(new MenuItemCommand<CopyCommand>
            {
                Text = UI.Properties.Menus.Copy,
                CanHide = true
            }, false);

            AddMenuItem(new MenuItemCommand<CutCommand>
            {
                Text = UI.Properties.Menus.Cut,
                CanHide = true
            }, false);

            // With no parent, only the first item's behavior is consulted. An empty or null array
            // adds no item-specific entries.
            if (parent == null)
            {
                if (items != null && items.Length > 0 && items[0] is IContextMenuBehavior)
                {
                    // The item's behavior is asked for entries with null as the item array.
                    foreach (var mic in ((IContextMenuBehavior)items[0]).GetMenuItems(null, modifierKeys))
                        if (mic == null)
                            AddBreak();
                        else if (mic is MenuItemCommandContainer && ((MenuItemCommandContainer)mic).Items.Count > 0)
                        {
                            // A container with children is added with true as the second argument.
                            // Its children are then added under the returned MenuItem, with null
                            // children becoming separators inside it. A container with no children
                            // falls through and is added as a plain entry.
                            MenuItem container = AddMenuItem(mic, true);
                            foreach (var im in ((MenuItemCommandContainer)mic).Items)
                                if (im == null)
                                    AddBreak(container);
                                else
                                    AddMenuItem(container, im, false);
                        }
                        else
                            AddMenuItem(mic, false);
                }
            }
            else if (parent is IContextMenuBehavior)
            {
                // When there is a parent, its behavior receives the selected items and the
                // modifier keys. The entries are handled the same way as in the branch above.
                foreach (var mic in ((IContextMenuBehavior)parent).GetMenuItems(items, modifierKeys))
                    if (mic == null)
                        AddBreak();
                    else if (mic is MenuItemCommandContainer && ((MenuItemCommandContainer)mic).Items.Count > 0)
                    {
                        MenuItem container = AddMenuItem(mic, true);
                        foreach (var im in ((MenuItemCommandContainer)mic).Items)
                            if (im == null)
                                AddBreak(container);
                            else
                                AddMenuItem(container, im, false);
                    }
                    else
                        AddMenuItem(mic, false);
            }

            // This break always separates the item-specific entries from Delete and Rename. It
            // appears even when no item-specific entries were added.
            AddBreak();

            AddMenuItem(new MenuItemCommand<DeleteCommand>
            {
                Text = UI.Properties.Menus.Delete,
                CanHide = true
            }, false);

            AddMenuItem(new MenuItemCommand<RenameCommand>
            {
                Text = UI.Properties.Menus.Rename,
                CanHide = true
            }, false);

            AddBreak();

            // Properties is added last, without CanHide, unlike the other entries after the first.
            AddMenuItem(new MenuItemCommand<PropertiesCommand>
            {
                Text = UI.Properties.Menus.Properties
            }, false);
        }
    }
}
