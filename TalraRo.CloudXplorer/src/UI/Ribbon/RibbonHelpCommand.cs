/*
 * Ribbon command that hands all of its work to the HelpCommand resolved from the IoC container,
 * with no wait cursor or error handling of its own. CanExecute always returns true.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure.Commands;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonHelpCommand Class

    internal class RibbonHelpCommand : RibbonCommand
    {
        # region RibbonHelpCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonHelp; }
        }

        # endregion

        # region RibbonHelpCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            IoC.Resolve<HelpCommand>().Execute();
        }

        # endregion
    }

    # endregion

    # endregion
}
