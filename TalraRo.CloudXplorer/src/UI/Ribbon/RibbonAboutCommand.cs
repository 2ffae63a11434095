/*
 * Ribbon command that shows the about form modally over the application's owner window. The wait
 * cursor stays on while the form is built and shown, and the finally block clears it even if the
 * form throws.
 */
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonAboutCommand Class

    internal class RibbonAboutCommand : RibbonCommand
    {

        # region RibbonAboutCommand Methods

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonAbout; }
        }

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // The using block disposes the form once ShowDialog returns, because a form shown
                // modally is only hidden when it closes.
                using (var form = new AboutForm())
                {
                    form.ShowDialog(ApplicationHelper.Owner);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        # endregion
    }

    # endregion

    # endregion
}
