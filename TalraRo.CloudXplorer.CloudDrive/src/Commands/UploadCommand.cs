/*
 * Lets the user pick local files and hands them to the CloudDrive storage manager for upload into
 * the current account or folder. The command is available only when nothing is selected and the
 * parent is a writable cloud account or folder. The wait cursor is shown while the dialog is built
 * and is cleared before the upload starts.
 */
namespace TalraRo.CloudXplorer.CloudDrive.Commands
{
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Commands;
    using TalraRo.CloudXplorer.Common.Storage;

    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // A null state, or any selected item, disables the command; uploads always go into the
            // parent node.
            if (state != null && (state.Items == null || state.Items.Length == 0))
            {
                if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                {
                    return false;
                }

                // The interface tests accept any cloud account or folder item, not only the
                // CloudDrive classes.
                return state.Parent is ICloudAccountItem || state.Parent is ICloudFolderItem;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (this.CanExecute(state))
            {
                if (state.Parent != null)
                {
                    ApplicationHelper.SetWaitCursor(true);

                    try
                    {
                        // Multiselect allows several files in one upload, and DereferenceLinks set
                        // to false returns shortcut files themselves instead of their targets.
                        using (var openFileDialog = new System.Windows.Forms.OpenFileDialog()
                        {
                            Filter = Properties.Resources.AllFiles,
                            Title = Properties.Resources.UploadFiles,
                            Multiselect = true,
                            DereferenceLinks = false,
                            SupportMultiDottedExtensions = true
                        })
                        {
                            if (openFileDialog.ShowDialog(ApplicationHelper.Owner) == System.Windows.Forms.DialogResult.OK)
                            {
                                // The cursor is cleared before starting the upload. The task
                                // returned by UploadAsync is not awaited, so Execute returns while
                                // the upload continues.
                                ApplicationHelper.SetWaitCursor(false);
                                IoC.Resolve<IStorageManager>(StorageAccountType.CloudDrive).UploadAsync(ApplicationHelper.HandleRef, openFileDialog.FileNames, state.Parent, UploadBehavior.None, null);
                            }
                        }
                    }
                    finally
                    {
                        // Runs on every path, including a cancelled dialog or an exception, so the
                        // cursor never stays in the wait state.
                        ApplicationHelper.SetWaitCursor(false);
                    }
                }
            }
        }
    }
}
