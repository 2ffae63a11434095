using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Commands
{
    /// <summary>
    /// Opens the feedback form (the fatal-error form without an error).
    /// </summary>
    internal class RibbonSendFeedbackCommand : CommandBase
    {
        public override void Execute(object state)
        {
            using (var form = new FatalExceptionForm(null))
            {
                form.ShowDialog(ApplicationHelper.Owner);
            }
        }
    }
}
