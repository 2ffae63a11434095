/*
 * Menu items for the two sort directions, whose check marks both come from the SortDescending flag
 * of the ListManager resolved from the container, so the two are mutually exclusive.
 */
using TalraRo.CloudXplorer.Common;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure.Commands;

namespace TalraRo.CloudXplorer.Infrastructure.Menus
{
    internal class SortAscendingMenuItemCommand : MenuItemCommand<SortAscendingCommand>
    {
        public override bool Checked
        {
            get
            {
                // Checked whenever SortDescending is false; it is resolved again on each read, so
                // it follows the current flag.
                return !IoC.Resolve<ListManager>().SortDescending;
            }
        }
    }

    internal class SortDescendingMenuItemCommand : MenuItemCommand<SortDescendingCommand>
    {
        public override bool Checked
        {
            get
            {
                // Checked exactly when the flag is true, the mirror of the ascending entry.
                return IoC.Resolve<ListManager>().SortDescending;
            }
        }
    }
}
