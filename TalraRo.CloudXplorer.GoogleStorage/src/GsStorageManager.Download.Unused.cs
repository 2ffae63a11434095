/*
 * Copies cloud objects and mounted blob items to local files in parallel, and also holds a general
 * driver that first discovers items and then runs a per-item callback on each of them. In
 * DownloadAsync each worker works out a local path from the item's path relative to the source and
 * reports it, with the overall percentage, to the progress dialog through the synchronization
 * context. The worker then asks about overwrites, writes the data into a side file ending in
 * .download, and moves or gunzips that file into place. Workers share the overwrite and skip
 * answers and one cancellation token source, and each prompt runs under a lock on that context, so
 * only one worker asks at a time. TaskProc finishes discovery, which grows the dialog's totals,
 * before it switches the dialog to operation mode and starts the parallel pass.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Mount;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {
        #region DownloadAsync

        /// <summary>
        /// Takes an already discovered flat list. totalBytes is the 100 percent mark, and when it
        /// is zero the dialog's percentage is left untouched. Workers report bytes per index into
        /// the shared ParallelState, whose TotalBytes drives the dialog. A cancel from the dialog,
        /// from a prompt or from a canceled request makes a worker throw
        /// OperationCanceledException.
        /// </summary>
        private async Task DownloadAsync(StorageOperationDelegatesContext uc, List<ICloudItem> workItems, ParallelState parallel, long totalBytes)
        {
            // Shared by all workers and set once the user ticks never-ask-again in an overwrite
            // prompt, so later existing files are overwritten or skipped without asking.
            var overwriteAll = false;
            var skipAll = false;
            var itemsSoFar = 0;

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async (index) =>
            {
                var item = workItems[index];
                var relativeName = uc.tu.GetRelativePath(item, uc.source);

                if (item is ObjectItem objectItem)
                {
                    var obj = objectItem.Object;

                    // Unless delete markers are included, noncurrent versions (IsLive false with a
                    // version id) are kept side by side. The id, passed through
                    // ObjectNameToFileName, goes between the base name and the extension, so
                    // dir/a.txt becomes dir/a-<id>.txt.
                    if (!uc.behavior.HasFlag(DownloadBehavior.IncludeDeleteMarkers) &&
                        obj.Properties.IsLive.HasValue && !obj.Properties.IsLive.Value &&
                        !String.IsNullOrEmpty(obj.Properties.VersionId))
                    {
                        // Index just past the last slash or backslash, or 0 when there is none, so
                        // the directory prefix is kept as it is.
                        var nameStart = relativeName.LastIndexOfAny(new[] { '/', '\\' }) + 1;
                        relativeName = $"{relativeName.Substring(0, nameStart)}{Path.GetFileNameWithoutExtension(relativeName)}-{obj.Properties.VersionId.ObjectNameToFileName()}{Path.GetExtension(relativeName)}";
                    }
                }

                var targetFileName = Path.Combine(uc.target, relativeName.ObjectNameToFileName());

                // Send blocks until the UI thread has applied these updates, so the cancellation
                // check below sees a click already made in the dialog.
                uc.context.Send(_ =>
                {
                    if (item is IMountItem)
                    {
                        // Mount items are shown as the mount point name plus the full item path;
                        // others as the source name passed through FormatEllipsis with 10, plus
                        // the relative name.
                        uc.dialog.ItemPath = $@"{((ICloudItem)((IMountItem)item).GetMountPoint()).Name}:{uc.tu.GetPath(item)}";
                    }
                    else
                    {
                        uc.dialog.ItemPath = $@"{uc.source.Name.FormatEllipsis(10)}:{relativeName}";
                    }

                    uc.dialog.TargetPath = targetFileName;

                    if (totalBytes > 0)
                    {
                        // Percentage of all bytes done so far: 250 of 1000 bytes gives 25000 /
                        // 1000 = 25.
                        uc.dialog.Value = (ulong)(parallel.TotalBytes * 100L) / (ulong)totalBytes;
                    }

                    if (uc.dialog.IsCancelled)
                    {
                        uc.token.Cancel();
                    }
                }, null);

                uc.token.Token.ThrowIfCancellationRequested();

                #region Operation

                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                    var objectFi = new FileInfo(targetFileName);
                    // FileInfo takes its Exists state here, before the download, and the later
                    // move uses that same state to decide whether the old file must be deleted
                    // first.
                    if (!overwriteAll && objectFi.Exists)
                    {
                        var skip = false;

                        if (!skipAll)
                        {
                            // The lock serializes prompts among workers. The flags are checked
                            // again inside because another worker may have answered with
                            // never-ask-again, or cancelled, while this one waited.
                            lock (uc.context)
                            {
                                uc.context.Send(_ =>
                                {
                                    if (skipAll || overwriteAll || uc.token.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    var neverAskAgain = false;
                                    // Cancel stops the whole run, Ignore skips this file, and any
                                    // other answer lets the download overwrite it.
                                    switch (TaskDialogHelper.RequestOverwriteFile(uc.dialog.Handle, targetFileName, out neverAskAgain))
                                    {
                                        case DialogResult.Cancel:
                                            uc.token.Cancel();
                                            break;
                                        case DialogResult.Ignore:
                                            skip = true;
                                            break;
                                        default:
                                            break;
                                    }

                                    // Each answer rewrites both flags; without the never-ask-again
                                    // box both end up false.
                                    skipAll = skip && neverAskAgain;
                                    overwriteAll = !skip && neverAskAgain;

                                }, null);

                                uc.token.Token.ThrowIfCancellationRequested();
                            }
                        }

                        if (skip || skipAll)
                        {
                            Interlocked.Increment(ref itemsSoFar);
                            // A skipped file counts as fully done for progress, and a true return
                            // from SetProgress cancels the run.
                            if (parallel.SetProgress(index, item.Size ?? 0))
                            {
                                uc.token.Cancel();
                            }

                            return;
                        }
                    }

                    // Data goes to a side file first, so a partial download never replaces the
                    // target. OpenOrCreate keeps any existing bytes for the length trim below.
                    using (var fs = new FileStream($"{targetFileName}.download", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read | FileShare.Write | FileShare.Delete))
                    {
                        // A longer file left by an earlier download is cut to this item's size; the
                        // blocks a resumed download keeps all lie within it.
                        fs.SetLength(Math.Min(fs.Length, item.Size ?? 0));

                        if (item is ObjectItem obj)
                        {
                            await obj.Object.GetAsync(fs, bytes => parallel.SetProgress(index, bytes));
                        }
                        else if (item is MountBlobItem mbi)
                        {
                            // Here the progress callback is attached through a stream wrapper
                            // around the side file rather than passed to the download call.
                            using (var pfs = new ProgressAwareStream(fs, bytes => parallel.SetProgress(index, bytes)))
                            {
                                await mbi.DownloadAsync(pfs);
                            }
                        }
                    }

                    // Only ObjectItems whose Content-Encoding is gzip, compared
                    // case-insensitively, are unpacked; the others are renamed into place.
                    if (item is IMountItem || !"gzip".Equals(((ObjectItem)item).Object.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                    {
                        // File.Move fails when the destination exists, so an existing target is
                        // removed first.
                        if (objectFi.Exists)
                        {
                            FileHelper.Delete(targetFileName);
                        }

                        File.Move($"{targetFileName}.download", targetFileName);
                        FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                    }
                    else
                    {
                        // GZip
                        try
                        {
                            using (var src = new FileStream($"{targetFileName}.download", FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete))
                            {
                                using (var unpack = new GZipStream(src, CompressionMode.Decompress))
                                {
                                    // FileMode.Create truncates an existing target, so this path
                                    // needs no delete.
                                    using (var dst = new FileStream(targetFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                    {
                                        await unpack.CopyToAsync(dst);
                                        await unpack.FlushAsync();
                                    }

                                    FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                                }
                            }

                            FileHelper.Delete($"{targetFileName}.download");
                        }
                        catch (Exception ex)
                        {
                            // On any unpack failure the side file is removed and the error goes on
                            // to the outer handler.
                            Log.Exception(ex);
                            FileHelper.Delete($"{targetFileName}.download");
                            throw;
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Exception(e);

                    // A cancellation-type failure cancels the whole run instead of being treated
                    // as an item error.
                    if (ExceptionHelper.IsCanceled(e))
                    {
                        uc.token.Cancel();
                        uc.token.Token.ThrowIfCancellationRequested();
                    }

                    // With ContinueOnError the failed item leaves an empty file at the target path
                    // (File.Create truncates one that exists), and the loop goes on to count the
                    // item as done.
                    if (uc.behavior.HasFlag(DownloadBehavior.ContinueOnError))
                    {
                        File.Create(targetFileName).Close();
                    }
                    else
                    {
                        // With several items the user chooses whether to go on; a single item's
                        // error is rethrown to the caller.
                        if (workItems.Count > 1)
                        {
                            lock (uc.context)
                            {
                                uc.context.Send(_ =>
                                {
                                    if (uc.token.IsCancellationRequested)
                                    {
                                        return;
                                    }

                                    // While the message box is up, the dialog is put in user-input
                                    // mode with its timer suspended, and both are restored
                                    // afterwards.
                                    uc.dialog.Mode = OperationMode.UserInput;
                                    uc.dialog.SuspendTimer();
                                    if (TaskDialogMessageBox.Show(
                                        uc.dialog.Handle,
                                        string.Format(Error.Continue,
                                            TalraRo.CloudXplorer.GoogleStorage.Helpers.ExceptionHelper.GetExceptionMessage(e),
                                            relativeName),
                                        Resources.CloudXplorer,
                                        MessageBoxButtons.YesNo,
                                        MessageBoxIcon.Stop) != DialogResult.Yes)
                                    {
                                        uc.token.Cancel();
                                    }

                                    uc.dialog.ResumeTimer();
                                    uc.dialog.Mode = OperationMode.Operation;
                                }, null);

                                // Answering No cancels the token and this worker stops here; Yes
                                // falls through and the item is counted as done.
                                uc.token.Token.ThrowIfCancellationRequested();
                            }
                        }
                        else
                        {
                            throw;
                        }
                    }
                }

                Interlocked.Increment(ref itemsSoFar);
                // Progress for this index is set to the full item size, whatever byte count the
                // download reported.
                parallel.SetProgress(index, item.Size ?? 0);

                #endregion
            }, uc.token.Token);
        }

        #endregion

        /// <summary>
        /// Runs an operation in two phases on one cancellation token source: discovery of files
        /// under items, then processItemAsync for each index of the discovered list, with the same
        /// degree of parallelism as the download.
        /// </summary>
        private async Task TaskProc(
            HandleRef handleRef,
            ICloudItem[] items,
            CancellationTokenSource token,
            SynchronizationContext context,
            OperationsProgressDialog dialog,
            StorageOperationType operationType,
            ICloudItem source,
            Func<List<ICloudItem>, int, Task> processItemAsync)
        {
            var workItems = await DiscoverAsync(
                                handleRef,
                                items,
                                ListBehavior.File,
                                token.Token,
                                (files, size) =>
                                {
                                    // Discovery reports batches of file counts and sizes, which
                                    // are added to the dialog's totals on the UI thread; a cancel
                                    // click there stops discovery.
                                    context.Send(_ =>
                                    {
                                        dialog.TotalCount += files;
                                        dialog.TotalSize += size;

                                        if (dialog.IsCancelled)
                                        {
                                            token.Cancel();
                                        }
                                    }, null);
                                });

            token.Token.ThrowIfCancellationRequested();

            // Only after discovery is the dialog switched to operation mode with a scale of 100,
            // which fits a percentage value such as the one DownloadAsync computes.
            context.Send(_ =>
            {
                dialog.Mode = OperationMode.Operation;
                dialog.ShowsTimeRemaining = true;
                dialog.TotalValue = 100;
            }, null);

            #region Process

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, index => processItemAsync(workItems, index), token.Token);

            #endregion

            // Any operation other than Copy drops the source's cache entry, so its next listing is
            // not served from the cache.
            if (operationType != StorageOperationType.Copy)
            {
                Cache.Remove(source.GetCacheKey());
            }
        }

    }
}
