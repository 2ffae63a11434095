/*
 * Always-enabled ribbon command that shows the request log in a modal LogDumpForm owned by
 * ApplicationHelper.Owner.
 */
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonRequestLogCommand : CommandBase
    {
        public override bool IsEnabled(object state)
        {
            return true;
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // The using block disposes the form once the dialog closes. The finally block
                // resets the wait cursor even if showing the form throws.
                using (var form = new LogDumpForm())
                {
                    form.ShowDialog(ApplicationHelper.Owner);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
