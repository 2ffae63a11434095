/*
 * Lets the user pick local files and passes them to the Google Drive storage manager for upload
 * into the current account or folder. It applies only when nothing is selected and the parent's
 * account is writable.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.Commands
{
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Items == null || state.Items.Length == 0)
                {
                    if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                    {
                        return false;
                    }

                    // Tests the shared ICloudAccountItem and ICloudFolderItem interfaces rather
                    // than the concrete item types that the other commands check.
                    return state.Parent is ICloudAccountItem || state.Parent is ICloudFolderItem;
                }
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state) && state.Parent != null)
            {
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    OpenFileDialog dialog = new OpenFileDialog();
                    dialog.Filter = Resources.AllFiles;
                    dialog.Title = Resources.UploadFiles;
                    dialog.Multiselect = true;
                    // With DereferenceLinks off, a chosen shortcut file is returned as its own
                    // path rather than as the path it points to.
                    dialog.DereferenceLinks = false;
                    dialog.SupportMultiDottedExtensions = true;
                    using (dialog)
                    {
                        if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // The cursor goes back to normal before the upload call, because the
                            // storage manager takes over from here; the finally repeats this for
                            // the cancel path.
                            ApplicationHelper.SetWaitCursor(false);
                            IoC.Resolve<IStorageManager>(StorageAccountType.GoogleDrive).UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, state.Parent, UploadBehavior.None, null);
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
