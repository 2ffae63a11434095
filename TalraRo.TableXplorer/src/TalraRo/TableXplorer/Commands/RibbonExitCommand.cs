/*
 * Ribbon command that is always enabled and, when executed, closes the application's main form
 * held by ApplicationHelper.
 */
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonExitCommand : CommandBase
    {
        public override bool IsEnabled(object state)
        {
            return true;
        }

        public override void Execute(object state)
        {
            ApplicationHelper.MainForm.Close();
        }
    }
}
