/*
 * Builds the list view's context menu, choosing its entries from the current selection. With no
 * selection it adds View and Sort By submenus, Refresh, Paste, any items the parent supplies, and
 * Properties. With a selection it adds Open, Open Locally and Add Favorites (each only for one
 * item), Download, the clipboard commands, parent-supplied items, Delete, Rename and Properties.
 * Parent-supplied arrays follow one convention: a null entry becomes a separator, and a container
 * with children becomes a submenu whose null children become separators. Entries are placed
 * through the inherited AddMenuItem and AddBreak helpers.
 */
using TalraRo.CloudXplorer.Common.Storage;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Infrastructure.Commands;
using TalraRo.CloudXplorer.Common.Commands;
using Resources = TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
    /// <summary>
    /// With no arguments the MEF export is published under this class's own type.
    /// </summary>
    [Export]
    class ListViewContextMenu : ContextMenuBase
    {
        /// <summary>
        /// The parent is consulted only when it implements IContextMenuBehavior, and modifierKeys
        /// is used only by being passed on to it.
        /// </summary>
        protected override void BuildMenuItems(ICloudItem parent, ICloudItem[] items, Keys modifierKeys)
        {
            // Null and empty selections are handled alike, giving the background menu for the
            // list.
            if (items == null || items.Length == 0)
            {
                // AddMenuItem returns the created MenuItem, which the calls below use as the
                // parent of submenu entries.
                MenuItem viewMenuItem = AddMenuItem(
                    new MenuItemCommand<ViewCommand>() { Text = Resources.Menus.View },
                    false);

                // RadioCheck draws round check marks, and each subclass works out its Checked
                // state from the list view's current View mode.
                AddMenuItem(viewMenuItem,
                    new ViewLargeIconMenuItemCommand()
                    {
                        Text = Resources.Menus.ViewLargeIcons,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(viewMenuItem,
                    new ViewSmallIconMenuItemCommand()
                    {
                        Text = Resources.Menus.ViewSmallIcons,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(viewMenuItem,
                    new ViewListMenuItemCommand()
                    {
                        Text = Resources.Menus.ViewList,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(viewMenuItem,
                    new ViewDetailsMenuItemCommand()
                    {
                        Text = Resources.Menus.ViewDetails,
                        RadioCheck = true,
                    }, false);

                // The Sort By submenu holds four sort keys, then a separator, then two direction
                // entries.
                MenuItem sortByMenuItem
                    = AddMenuItem(
                        new MenuItemCommand<SortByCommand>() { Text = Resources.Menus.SortBy }, false);

                AddMenuItem(sortByMenuItem,
                    new SortByNameMenuItemCommand()
                    {
                        Text = Resources.Menus.SortByName,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(sortByMenuItem,
                    new SortByDateModifiedMenuItemCommand()
                    {
                        Text = Resources.Menus.SortByDateModified,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(sortByMenuItem,
                    new SortByTypeMenuItemCommand()
                    {
                        Text = Resources.Menus.SortByType,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(sortByMenuItem,
                    new SortBySizeMenuItemCommand()
                    {
                        Text = Resources.Menus.SortBySize,
                        RadioCheck = true,
                    }, false);

                // This separator falls inside the Sort By submenu, between the key group and the
                // direction group.
                AddBreak(sortByMenuItem);


                // Ascending and Descending both read ListManager.SortDescending, one as its
                // negation, so exactly one of them is checked.
                AddMenuItem(sortByMenuItem,
                    new SortAscendingMenuItemCommand()
                    {
                        Text = Resources.Menus.SortByAscending,
                        RadioCheck = true,
                    }, false);

                AddMenuItem(sortByMenuItem,
                    new SortDescendingMenuItemCommand()
                    {
                        Text = Resources.Menus.SortByDescending,
                        RadioCheck = true,
                    }, false);


                // Refresh is added at top level, after the two submenus.
                AddMenuItem(new MenuItemCommand<RefreshCommand>()
                {
                    Text = Resources.Menus.Refresh,
                }, false);

                AddBreak();

                // Paste is hideable here, so with nothing to paste it may not appear on the
                // background menu.
                AddMenuItem(new MenuItemCommand<PasteCommand>()
                {
                    Text = Resources.Menus.Paste,
                    CanHide = true,
                }, false);

                // In this branch items is null or empty and is passed to the parent unchanged.
                if (parent is IContextMenuBehavior)
                {
                    MenuItemCommandBase[] menuItemCommands = ((IContextMenuBehavior)parent).GetMenuItems(items, modifierKeys);

                    foreach (MenuItemCommandBase menuItemCommand in menuItemCommands)
                    {
                        // A null entry in the parent's array marks a separator.
                        if (menuItemCommand == null)
                        {
                            AddBreak();
                        }
                        else if (menuItemCommand is MenuItemCommandContainer &&
                            ((MenuItemCommandContainer)menuItemCommand).Items.Count > 0)
                        {
                            // Only containers with at least one child become submenus; an empty
                            // container goes to the else branch and is added as a plain item.
                            MenuItemCommandContainer commandContainer = (MenuItemCommandContainer)menuItemCommand;

                            // The flag is true only at this call, where the item being added is a
                            // container with children.
                            MenuItem menuItem = AddMenuItem(menuItemCommand, true);

                            foreach (MenuItemCommandBase item in commandContainer.Items)
                            {
                                // Null children make separators inside the submenu.
                                if (item == null)
                                {
                                    AddBreak(menuItem);
                                }
                                else
                                {
                                    AddMenuItem(menuItem, item, false);
                                }
                            }
                        }
                        else
                        {
                            AddMenuItem(menuItemCommand, false);
                        }
                    }
                }

                AddBreak();

                AddMenuItem(new MenuItemCommand<PropertiesCommand>()
                {
                    Text = Resources.Menus.Properties,
                }, false);

                // Returning here keeps the selection-specific entries below out of the background
                // menu.
                return;
            }

            // Open and Open Locally appear only when exactly one item is selected; Open is the
            // default entry, which WinForms draws in bold.
            if (items.Length == 1)
            {
                AddMenuItem(new MenuItemCommand<NavigateCommand>()
                {
                    Text = Resources.Menus.Open,
                    Default = true,
                    CanHide = true
                }, false);

                AddMenuItem(new MenuItemCommand<OpenMountPointCommand>()
                {
                    Text = Resources.Menus.OpenLocally,
                    CanHide = true
                }, false);
            }

            // Download is offered for any non-empty selection, including multiple items.
            AddMenuItem(new MenuItemCommand<DownloadCommand>()
            {
                Text = Resources.Menus.Download,
                CanHide = true
            }, false);

            // Add Favorites is also restricted to a single selected item.
            if (items.Length == 1)
            {
                AddMenuItem(new MenuItemCommand<AddFavoriteCommand>()
                {
                    Text = Resources.Menus.AddFavorites,
                    CanHide = true
                }, false);
            }

            AddBreak();

            AddMenuItem(new MenuItemCommand<CopyCommand>()
            {
                Text = Resources.Menus.Copy,
                CanHide = true
            }, false);

            AddMenuItem(new MenuItemCommand<CutCommand>()
            {
                Text = Resources.Menus.Cut,
                CanHide = true
            }, false);

            // Paste appears with a selection as well as on the background menu.
            AddMenuItem(new MenuItemCommand<PasteCommand>()
            {
                Text = Resources.Menus.Paste,
                CanHide = true
            }, false);

            //Add menuItemCommands

            if (parent is IContextMenuBehavior)
            {
                // The parent now receives the actual selection. The loop repeats the background
                // branch's convention, so a change to how entries are turned into menu items must
                // be made in both places.
                MenuItemCommandBase[] menuItemCommands = ((IContextMenuBehavior)parent).GetMenuItems(items, modifierKeys);

                foreach (MenuItemCommandBase menuItemCommand in menuItemCommands)
                {
                    if (menuItemCommand == null)
                    {
                        AddBreak();
                    }
                    else if (menuItemCommand is MenuItemCommandContainer &&
                        ((MenuItemCommandContainer)menuItemCommand).Items.Count > 0)
                    {
                        MenuItemCommandContainer commandContainer = (MenuItemCommandContainer)menuItemCommand;

                        MenuItem menuItem = AddMenuItem(menuItemCommand, true);

                        foreach (MenuItemCommandBase item in commandContainer.Items)
                        {
                            if (item == null)
                            {
                                AddBreak(menuItem);
                            }
                            else
                            {
                                AddMenuItem(menuItem, item, false);
                            }
                        }
                    }
                    else
                    {
                        AddMenuItem(menuItemCommand, false);
                    }
                }
            }

            // A separator sets Delete and Rename apart from the commands above.
            AddBreak();

            AddMenuItem(new MenuItemCommand<DeleteCommand>()
            {
                Text = Resources.Menus.Delete,
                CanHide = true
            }, false);

            AddMenuItem(new MenuItemCommand<RenameCommand>()
            {
                Text = Resources.Menus.Rename,
                CanHide = true
            }, false);

            AddBreak();

            // Properties is the last entry in both branches and, unlike its neighbours, is not
            // marked hideable.
            AddMenuItem(new MenuItemCommand<PropertiesCommand>()
            {
                Text = Resources.Menus.Properties,
            }, false);
        }
    }
}
