/*
 * Layout toggle button that switches the item list to the List view. Checking, execution and the
 * ribbon refresh all come from RibbonLayoutCommand.
 */
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonLayoutListCommand

    internal class RibbonLayoutListCommand : RibbonLayoutCommand
    {
        # region RibbonLayoutListCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonLayoutList; }
        }

        public override View Layout
        {
            get { return View.List; }
        }

        # endregion
    }

    # endregion

    # endregion
}
