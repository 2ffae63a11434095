/*
 * Opens the first selected item, or the parent when the state has no item array. Items with a
 * redirect behavior redirect themselves. Blob items are downloaded to the temp folder and opened
 * there. Mount items are only launched. Other blobs are watched, and after the program exits with
 * changes the user is asked to upload the file back. Any other item becomes the selected item in
 * the hierarchy. OpenMountPointCommand reuses this logic and enables it only for a single mount
 * point.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Helpers;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    internal class OpenCommand : CommandBase
    {
        public override async Task ExecuteAsync(CommandState state)
        {
            // An empty item array gives null through FirstOrDefault, and then nothing happens.
            ICloudItem item = state.Items == null ? state.Parent : state.Items.FirstOrDefault();
            if (item != null)
            {
                if (item is IRedirectBehavior)
                    ((IRedirectBehavior)item).Redirect();
                else
                {
                    if (item is ICloudBlobItem)
                    {
                        var tempPath = Path.GetTempPath();

                        // Only this one item is downloaded, into the system temp folder, with
                        // DownloadBehavior.None. A false result skips opening.
                        var downloaded = await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).DownloadAsync(ApplicationHelper.HandleRef,
                            new [] { item }, tempPath, DownloadBehavior.None, null);
                        if (downloaded)
                        {
                            // The local path is the item's full name with characters that are
                            // invalid in file names replaced. The File.Exists check below skips
                            // launching when no file with that name is present.
                            string fileName = Path.Combine(tempPath, FileHelper.ReplaceInvalidChars(IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetFullName(item), Path.GetInvalidFileNameChars()));

                            if (File.Exists(fileName))
                            {
                                var fl = new FileLauncher(fileName, tempPath);
                                // Mount items are started once, without change tracking, and
                                // launch errors are shown immediately.
                                if (item is IMountItem)
                                {
                                    try
                                    {
                                        fl.Launch();
                                    }
                                    catch (Exception e)
                                    {
                                        TaskDialogMessageBox.Show(ApplicationHelper.Owner, (e.InnerException ?? e).Message, UI.Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                                else
                                {
                                    // FileLauncher posts Changed through the caller's context, so
                                    // this prompt runs on the thread that called WatchForChanges.
                                    // The handler keeps fileName and item for the upload.
                                    fl.Changed += (sender, e) =>
                                        {
                                            if (TaskDialogMessageBox.Show(ApplicationHelper.Owner, string.Format("File {0} has changed. Upload?", item.Name), UI.Properties.Resources.CloudXplorer,
                                                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                            {
                                                // The upload overwrites the blob without further
                                                // prompts. Its task is not awaited, so the handler
                                                // returns at once.
                                                IoC.Resolve<IStorageManager>(item.StorageAccount.Type).UploadBlobAsync(ApplicationHelper.HandleRef, fileName,
                                                    (ICloudBlobItem)item, UploadBehavior.ForceOverwrite, null);
                                            }
                                        };

                                    // The handler is attached before watching starts, so the later
                                    // Changed notification reaches it.
                                    fl.WatchForChanges();
                                }
                            }
                        }
                    }
                    else
                        IoC.Resolve<HierarchyManager>().SelectedItem = item;
                }
            }
        }
    }

    [Export]
    internal class OpenMountPointCommand : OpenCommand
    {
        public override bool CanExecute(CommandState state)
        {
            // The command is enabled only when the selection is exactly one mount point.
            return state.Items != null && state.Items.Length == 1 && state.Items[0] is IMountPoint;
        }
    }
}
