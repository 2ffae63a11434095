/*
 * Menu items for the list view's display modes. Each one overrides Checked to compare the
 * ListManager's ListView.View with a single WinForms View value. The value is read again on every
 * access, so the radio check follows the current mode. Because View holds one value at a time, at
 * most one of these entries is checked.
 */
using System.Collections.Generic;
using TalraRo.CloudXplorer.Infrastructure.Commands;
using TalraRo.CloudXplorer.Common;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
    internal class ViewLargeIconMenuItemCommand : MenuItemCommand<ViewLargeIconCommand>
    {
        public override bool Checked
        {
            get
            {
                // The manager and its list view are resolved on each read rather than cached, so
                // the check reflects changes made after the menu item is created.
                return IoC.Resolve<ListManager>().ListView.View == View.LargeIcon;
            }
        }
    }

    internal class ViewSmallIconMenuItemCommand : MenuItemCommand<ViewSmallIconCommand>
    {
        public override bool Checked
        {
            get
            {
                // Checked only in SmallIcon mode.
                return IoC.Resolve<ListManager>().ListView.View == View.SmallIcon;
            }
        }
    }

    internal class ViewDetailsMenuItemCommand : MenuItemCommand<ViewDetailsCommand>
    {
        public override bool Checked
        {
            get
            {
                // Checked only in Details mode.
                return IoC.Resolve<ListManager>().ListView.View == View.Details;
            }
        }
    }

    internal class ViewListMenuItemCommand : MenuItemCommand<ViewListCommand>
    {
        public override bool Checked
        {
            get
            {
                // Checked only in List mode.
                return IoC.Resolve<ListManager>().ListView.View == View.List;
            }
        }
    }

    internal class ViewTileMenuItemCommand : MenuItemCommand<ViewTileCommand>
    {
        public override bool Checked
        {
            get
            {
                // Checked only when the list view is in Tile mode.
                return IoC.Resolve<ListManager>().ListView.View == View.Tile;
            }
        }
    }
}
