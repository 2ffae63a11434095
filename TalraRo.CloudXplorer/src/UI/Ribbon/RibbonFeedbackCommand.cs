/*
 * Ribbon command that shows the feedback form modally over the owner window and disposes it when
 * it closes; the dialog result is ignored. The wait cursor is set for the duration and cleared in
 * finally, even if the form throws.
 */
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonFeedbackCommand Class

    internal class RibbonFeedbackCommand : RibbonCommand
    {

        # region RibbonFeedbackCommand Methods

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonSendFeedback; }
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
                using (var form = new FeedbackForm())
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
