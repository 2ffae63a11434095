/*
 * Shows a modal revisions dialog for exactly one selected file; folders, accounts and multiple
 * selections leave the command disabled.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.GoogleDrive.UI;

namespace TalraRo.CloudXplorer.GoogleDrive.Commands
{
    internal class RevisionsCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null && state.Items != null && state.Items.Length == 1 && state.Items[0] is FileItem)
            {
                return true;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                // The cast cannot fail, because CanExecute has just checked that the single item
                // is a FileItem.
                FileItem item = (FileItem)state.Items[0];
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    // Disposed on close; the wait cursor stays set until the dialog returns.
                    using (RevisionsForm form = new RevisionsForm(item))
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
}
