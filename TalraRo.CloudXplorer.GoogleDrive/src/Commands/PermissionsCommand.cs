/*
 * Shows the permissions dialog for a single selected file or folder, and falls back to the current
 * parent when that parent is a folder.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.GoogleDrive.UI;

namespace TalraRo.CloudXplorer.GoogleDrive.Commands
{
    internal class PermissionsCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Items != null && state.Items.Length == 1)
                {
                    // A single selection of some other type does not disable the command by
                    // itself; the parent-folder check below can still enable it.
                    if (state.Items[0] is FolderItem || state.Items[0] is FileItem)
                    {
                        return true;
                    }
                }

                if (state.Parent != null && state.Parent is FolderItem)
                {
                    return true;
                }
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                // Repeats the choice made in CanExecute: with two items selected inside a folder,
                // for example, the parent folder is used.
                var item = state.Items != null && state.Items.Length == 1 && (state.Items[0] is FolderItem || state.Items[0] is FileItem) ? state.Items[0] : state.Parent;
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    // The dialog is modal and disposed when it closes, and the finally resets the
                    // wait cursor only after that.
                    using (PermissionsForm form = new PermissionsForm(item))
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
