/*
 * Downloads one item of a parallel download to a local file, keeping the progress dialog and user
 * prompts in step with the other running tasks. Each call maps the item to a local path and
 * updates the dialog through downloadState.context. It writes the data to a ".download" file, then
 * either unzips that file into the target or moves it over the target. The tasks share state
 * through DownloadWork: the cancellation source, the skipAll/overwriteAll choices, the itemsSoFar
 * counter and the parallel byte tracker. Prompts are taken under a lock on the context, so only
 * one question is asked at a time.
 */
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.AzureFiles.Mount;

namespace TalraRo.CloudXplorer.AzureFiles
{
    public partial class StorageManager : IStorageManager
    {
        #region IStorageManager methods

        private async Task DownloadFileTaskAsync(DownloadWork downloadState, int idx)
        {
            ICloudItem item = downloadState.workItems[idx];
            string relativeName = downloadState.storageClient.GetRelativePath((ICloudBlobItem)item, downloadState.source);
            string targetFileName = Path.Combine(downloadState.targetPath, FileHelper.AdjustLocalFileName(relativeName));

            // The dialog is only touched inside Send on the shared context; cancelling from the
            // dialog is turned into cancelling the shared token here, so every task sees it.
            downloadState.context.Send(_ =>
            {
                if (item is IMountItem)
                {
                    IMountItem mountItem = (IMountItem)item;
                    downloadState.dialog.ItemPath = string.Format("{0}:{1}",
                                                    mountItem.GetMountPoint().Name,
                                                    downloadState.storageClient.GetPath(item));
                }
                else
                {
                    downloadState.dialog.ItemPath = string.Format("{0}:{1}",
                                                    downloadState.source.Name.FormatEllipsis(10), relativeName);
                }
                if (downloadState.totalBytes > 0)
                {
                    // Percentage of bytes done across all tasks, e.g. 250 of 1000 bytes gives 25;
                    // the check above avoids dividing by zero when the total is unknown.
                    downloadState.dialog.Value = (ulong)(downloadState.parallel.TotalBytes * 100) / (ulong)downloadState.totalBytes;
                }
                if (downloadState.dialog.IsCancelled)
                {
                    downloadState.token.Cancel();
                }
            }, null);

            CancellationToken token = downloadState.token.Token;
            // Stops before any local file is touched once any task or the dialog has cancelled.
            token.ThrowIfCancellationRequested();

            try
            {
                // Create the target directory if it doesn't exist.
                Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                #region Check if target file exists

                FileInfo info = new FileInfo(targetFileName);

                // The user is only asked when the target already exists and no "overwrite all"
                // answer was given.
                if (!downloadState.overwriteAll && info.Exists)
                {
                    // Anonymous types are read-only, so the prompt callback replaces the captured
                    // variable to report a skip back to this method.
                    var check = new
                    {
                        skip = false
                    };

                    if (!downloadState.skipAll)
                    {
                        // The lock keeps tasks from asking at once; the flags are checked again
                        // inside because another task may have answered "for all" while this one
                        // waited.
                        lock (downloadState.context)
                        {
                            downloadState.context.Send(_ =>
                            {
                                if (downloadState.skipAll | downloadState.overwriteAll || downloadState.token.IsCancellationRequested)
                                {
                                    return;
                                }

                                bool checkState;
                                switch (TaskDialogHelper.RequestOverwriteFile(downloadState.dialog.Handle, targetFileName, out checkState))
                                {
                                    case DialogResult.Cancel:
                                        downloadState.token.Cancel();
                                        break;
                                    case DialogResult.Ignore:
                                        check = new
                                        {
                                            skip = true
                                        };
                                        break;
                                    case DialogResult.OK:
                                        break;
                                }

                                // With checkState set, the answer becomes sticky: Ignore sets
                                // skipAll and OK sets overwriteAll; without it, both flags are
                                // cleared.
                                downloadState.skipAll = check.skip && checkState;
                                downloadState.overwriteAll = !check.skip && checkState;
                            }, null);
                        }

                        token = downloadState.token.Token;
                        token.ThrowIfCancellationRequested();
                    }

                    // A skipped item is counted as finished with its full size so overall progress
                    // still reaches the total; a true result from SetProgress cancels the whole
                    // download.
                    if (check.skip | downloadState.skipAll)
                    {
                        Interlocked.Increment(ref downloadState.itemsSoFar);
                        if (downloadState.parallel.SetProgress(idx, item.Size.GetValueOrDefault()))
                        {
                            downloadState.token.Cancel();
                        }
                        return;
                    }
                }
                #endregion

                // The ".download" file is cut to the item's length, so blocks kept for a resume
                // stay and no bytes of a longer leftover remain past the new data.
                using (FileStream targetStream = new FileStream(targetFileName + ".download", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read | FileShare.Write | FileShare.Delete))
                {
                    if (item is FileItem)
                    {
                        var file = ((FileItem)item).File;
                        // A listing gives only the length: the content encoding (gzip, below) and the ETag come with the properties.
                        await file.GetPropertiesAsync();
                        targetStream.SetLength(file.Properties.Length);
                        await file.GetAsync(targetStream, bytesDownloaded =>
                                                              downloadState.parallel.SetProgress(idx, bytesDownloaded));
                    }
                    else if (item is MountBlobItem)
                    {
                        MountBlobItem blob = (MountBlobItem)item;
                        // Here the length is not known beforehand, so the file is emptied and
                        // grows as ProgressAwareStream reports the written bytes.
                        targetStream.SetLength(0);
                        using (ProgressAwareStream progressAwareStream = new ProgressAwareStream(targetStream, bytesDownloaded => downloadState.parallel.SetProgress(idx, bytesDownloaded)))
                        {
                            await blob.DownloadAsync(progressAwareStream);
                        }
                    }
                }

                #region Uncompress if GZip...
                // Mount items never take this path; every other item is cast to FileItem, whose
                // ContentEncoding was loaded by GetPropertiesAsync above.
                if (!(item is IMountItem) && "gzip".Equals(((FileItem)item).File.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        using (FileStream sourceStream = new FileStream(targetFileName + ".download", FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                        {
                            using (GZipStream unzippedStream = new GZipStream(sourceStream, CompressionMode.Decompress))
                            {
                                // FileMode.Create empties an existing target, so no separate
                                // delete is needed before unzipping.
                                using (FileStream targetStream = new FileStream(targetFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                {
                                    await unzippedStream.CopyToAsync(targetStream);
                                    await unzippedStream.FlushAsync();
                                }
                                FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                            }
                        }
                        // The temporary file is removed only after the unzipped copy was written
                        // and its times set.
                        FileHelper.Delete(targetFileName + ".download");
                    }
                    catch (Exception exc)
                    {
                        // A failed decompression is logged and passed on to the error handling
                        // below. The ".download" file then stays.
                        Log.Exception(exc);
                        throw;
                    }
                }
                #endregion
                else
                {
                    // Delete any existing file.
                    if (info.Exists)
                        FileHelper.Delete(targetFileName);

                    // File.Move does not replace an existing file, which is why the old target is
                    // deleted first; info.Exists reflects the state before the download.
                    File.Move(targetFileName + ".download", targetFileName);

                    // Update modified time of file.
                    FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                }
            }
            catch (Exception exc)
            {
                // Log exception.
                Log.Exception(exc);

                // A cancellation-type error cancels all tasks and ends this one with
                // OperationCanceledException instead of the error prompt.
                if (ExceptionHelper.IsCanceled(exc))
                {
                    downloadState.token.Cancel();
                    token = downloadState.token.Token;
                    token.ThrowIfCancellationRequested();
                }

                // Skip missing file.
                if (downloadState.behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                {
                    // With IgnoreErrors the failed item leaves an empty file at the target and is
                    // then counted as done.
                    File.Create(targetFileName).Close();
                }
                else
                {
                    // With one item there is nothing to continue with, so the original error goes
                    // to the caller.
                    if (downloadState.workItems.Count <= 1)
                    {
                        throw;
                    }

                    lock (downloadState.context)
                    {
                        downloadState.context.Send(_ =>
                        {
                            if (downloadState.token.IsCancellationRequested)
                            {
                                return;
                            }
                            // While the question is open the dialog shows the halted mode and its
                            // timer is paused; any answer other than Yes cancels all tasks.
                            downloadState.dialog.Mode = OperationMode.ErrorsHalted;
                            downloadState.dialog.SuspendTimer();
                            if (TaskDialogMessageBox.Show(downloadState.dialog.Handle, string.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(exc), relativeName), Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                            {
                                downloadState.token.Cancel();
                            }
                            downloadState.dialog.ResumeTimer();
                            downloadState.dialog.Mode = OperationMode.Run;
                        }, null);

                        token = downloadState.token.Token;
                        token.ThrowIfCancellationRequested();
                    }
                }
            }

            // Reached after success and after an error the user chose to continue past, so both
            // count toward itemsSoFar.
            Interlocked.Increment(ref downloadState.itemsSoFar);
            downloadState.parallel.SetProgress(idx, item.Size.GetValueOrDefault());
        }

        #endregion

        internal enum StorageOperationType
        {
            Copy,
            Move,
            Rename
        };
    }
}
