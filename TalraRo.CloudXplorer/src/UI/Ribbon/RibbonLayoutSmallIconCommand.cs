/*
 * Layout toggle button that switches the item list to the SmallIcon view. Checking, execution and
 * the ribbon refresh all come from RibbonLayoutCommand.
 */
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonLayoutSmallIconCommand

    internal class RibbonLayoutSmallIconCommand : RibbonLayoutCommand
    {
        # region RibbonLayoutSmallIconCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonLayoutSmallIcons; }
        }

        public override View Layout
        {
            get { return View.SmallIcon; }
        }

        # endregion
    }

    # endregion

    # endregion
}
