/*
 * Layout toggle button that switches the item list to the Details view. Checking, execution and
 * the ribbon refresh all come from RibbonLayoutCommand.
 */
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonLayoutDetailsCommand

    internal class RibbonLayoutDetailsCommand : RibbonLayoutCommand
    {
        # region RibbonLayoutDetailsCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonLayoutDetails; }
        }

        public override View Layout
        {
            get { return View.Details; }
        }

        # endregion
    }

    # endregion

    # endregion
}
