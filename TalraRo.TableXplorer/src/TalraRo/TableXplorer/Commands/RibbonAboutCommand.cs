using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonAboutCommand : CommandBase
    {
        public override void Execute(object state)
        {
            using (var form = new AboutForm())
            {
                form.ShowDialog(ApplicationHelper.Owner);
            }
        }
    }
}
