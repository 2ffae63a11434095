/*
 * A ribbon command that is always enabled and opens the preferences dialog modally over the
 * application owner, with a wait cursor shown while the form is built and shown.
 */
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Commands
{
    internal class RibbonPreferencesCommand : CommandBase
    {
        public override bool IsEnabled(object state) {
            return true;
        }

        public override void Execute(object state) {
            ApplicationHelper.SetWaitCursor(true);
            try {
                using (var form = new PreferencesForm()) {
                    form.ShowDialog(ApplicationHelper.Owner);
                }
            }
            finally {
                // Runs even if the dialog throws, so the wait cursor is never left on.
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
