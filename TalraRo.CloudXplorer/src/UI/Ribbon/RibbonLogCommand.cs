/*
 * Ribbon button, always enabled, that shows the log dump form as a modal dialog over the
 * application owner window.
 */
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonLogCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonLog; }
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
                using (var form = new LogDumpForm())
                {
                    form.ShowDialog(ApplicationHelper.Owner);
                }
            }
            finally
            {
                // Runs even if the form throws, so the wait cursor set before the dialog is always
                // reset.
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
