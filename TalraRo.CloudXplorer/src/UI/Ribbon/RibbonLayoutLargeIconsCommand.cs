/*
 * Layout toggle button that switches the item list to the LargeIcon view. Checking, execution and
 * the ribbon refresh all come from RibbonLayoutCommand.
 */
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonLayoutLargeIconsCommand

    internal class RibbonLayoutLargeIconsCommand : RibbonLayoutCommand
    {
        # region RibbonLayoutLargeIconsCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonLayoutLargeIcons; }
        }

        public override View Layout
        {
            get { return View.LargeIcon; }
        }

        # endregion
    }

    # endregion

    # endregion
}
