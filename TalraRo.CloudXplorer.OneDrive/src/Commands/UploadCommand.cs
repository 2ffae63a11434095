/*
 * Lets the user pick local files and passes them to the OneDrive storage manager for upload into
 * the current account or folder. The command is enabled only when no items are selected and the
 * parent is a cloud account or folder on a writable account. Execute shows a multi-select open
 * dialog under a wait cursor. On OK, the chosen paths go to UploadAsync with the parent as target
 * and UploadBehavior.None.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.Commands
{
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null && (state.Items == null || state.Items.Length == 0))
            {
                if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                {
                    return false;
                }

                return state.Parent is ICloudAccountItem || state.Parent is ICloudFolderItem;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                if (state.Parent != null)
                {
                    ApplicationHelper.SetWaitCursor(true);
                    try
                    {
                        using (var dialog = new OpenFileDialog())
                        {
                            dialog.Filter = Properties.Resources.AllFiles;
                            dialog.Title = Properties.Resources.UploadFiles;
                            dialog.Multiselect = true;
                            // With DereferenceLinks off, choosing a shortcut returns the shortcut
                            // file's own path rather than its target.
                            dialog.DereferenceLinks = false;
                            dialog.SupportMultiDottedExtensions = true;

                            if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                            {
                                // The wait cursor is dropped before the upload starts; the finally
                                // block also clears it when the dialog is cancelled or throws.
                                ApplicationHelper.SetWaitCursor(false);
                                IoC.Resolve<IStorageManager>(StorageAccountType.OneDrive).UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, state.Parent, UploadBehavior.None, null);
                            }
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
}
