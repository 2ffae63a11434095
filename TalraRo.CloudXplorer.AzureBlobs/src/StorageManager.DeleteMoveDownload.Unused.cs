/*
 * Deletes, moves and downloads Azure blob items, reporting progress to an OperationsProgressDialog
 * on a synchronization context and sharing one CancellationTokenSource with it. Delete and move
 * handle items one at a time: each step first updates the dialog through context.Send, where a
 * cancelled dialog cancels the token, and then throws if cancellation was requested. Download
 * first expands the selection into a work list that includes all versions, adding to the dialog
 * totals as it goes. It then downloads items in parallel, each into a ".download" side file that
 * is renamed or gunzipped into its final path. Overwrite-all and skip-all answers from conflict
 * dialogs are captured locals shared by every parallel task.
 */
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public partial class StorageManager : IStorageManager
    {
        /// <summary>
        /// Deletes each item in order. A failure stops the call only when exactly one item was
        /// passed; otherwise it is logged and the loop goes on.
        /// </summary>
        public async Task DeleteAsync(IEnumerable<ICloudItem> items, OperationsProgressDialog dialog, CancellationTokenSource token)
        {
            // Captured before the first await, so later dialog updates are marshalled back to the
            // caller's context even when continuations resume on another thread.
            SynchronizationContext context = SynchronizationContext.Current;
            foreach (ICloudItem item in items)
            {
                try
                {
                    // Placeholder blobs get no dialog update, but they are still deleted below.
                    if (!(item is BlobItem blobItem) || !blobItem.IsPlaceholder)
                    {
                        // Containers are shown by their own name, and blobs by their path relative
                        // to their parent.
                        string relativeName =
                            item is ContainerItem container
                                ? container.Name
                                : GetRelativePath((ICloudBlobItem)item, item.Parent);

                        context.Send(_ => Callback(), null);
                        void Callback()
                        {
                            // Items directly under an account or container show the Root label;
                            // deeper items show the parent name shortened.
                            dialog.ItemPath = string.Format("{0}:{1}",
                                (item.Parent is AccountItem) || (item.Parent is ContainerItem) ? CloudXplorer.AzureBlobs.Properties.Resources.Root : FormatHelper.FormatEllipsis(item.Parent.Name, 10),
                                relativeName);
                            dialog.Count++;
                            if (dialog.TotalCount > 0)
                            {
                                // Percent of items done, for example 3 of 12 gives 25. The guard
                                // avoids dividing by zero before totals are known.
                                dialog.Value = (dialog.Count * 100) / (ulong)dialog.TotalCount;
                            }
                            // Items without a size add 0.
                            dialog.Size += (ulong)(item.Size ?? 0);
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }
                    }

                    // Because this sits inside the try, with several items the cancellation
                    // exception is caught and logged, and the loop moves on to the next item.
                    token.Token.ThrowIfCancellationRequested();

                    if (item is ContainerItem containerItem)
                    {
                        await containerItem.Container.DeleteAsync();
                        NotificationManager.ChangeNotify(NotificationEvent.FolderDeleted, item);
                    }
                    else
                    {
                        Blob blob = ((BlobItem)item).Blob;
                        await blob.DeleteAsync();
                        // A placeholder blob stands for a folder, so the notification reports a
                        // folder deleted on the parent instead of a deleted file.
                        if (blob.IsPlaceholder)
                        {
                            NotificationManager.ChangeNotify(NotificationEvent.FolderDeleted, item.GetParent());
                        }
                        else
                        {
                            NotificationManager.ChangeNotify(NotificationEvent.Deleted, item);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    // Count() enumerates the sequence again to decide whether this was a
                    // single-item delete.
                    if (items.Count() == 1)
                        throw;
                }
            }
        }

        /// <summary>
        /// Moves only the BlobItem entries; any other item type is skipped without notice. Each
        /// blob is copied to the target and then deleted from its source.
        /// </summary>
        public async Task MoveAsync(IEnumerable<ICloudItem> items, ICloudItem target, OperationsProgressDialog dialog, CancellationTokenSource token)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            foreach (BlobItem item in items.OfType<BlobItem>())
            {
                context.Send(_ =>
                {
                    dialog.ItemPath = string.Format("{0}:{1}",
                        FormatHelper.FormatEllipsis(item.Parent.Name, 10),
                        item.Name);
                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);

                token.Token.ThrowIfCancellationRequested();

                Blob blob = item.Blob;
                // The new blob keeps the source blob's name under the target.
                Blob newBlob = target.CreateBlob(item.Name);
                // The copy is awaited before the source is deleted, so a failed copy throws and
                // leaves the source blob in place.
                await blob.CopyAsync(newBlob, true);
                NotificationManager.ChangeNotify(NotificationEvent.Created, new BlobItem(newBlob));
                await blob.DeleteAsync();
                NotificationManager.ChangeNotify(NotificationEvent.Deleted, item);
            }
        }

        /// <summary>
        /// Downloads the selection, folders and versions included, into the local folder target,
        /// using parallel tasks.
        /// </summary>
        public async Task DownloadAsync(DownloadBehavior behavior, HandleRef handleRef, ICloudItem[] items, string target, SynchronizationContext context, OperationsProgressDialog dialog, CancellationTokenSource token)
        {
            // Discovery expands the selected items into every blob to fetch, calling AddToTotals
            // as it finds them so the dialog totals grow during listing.
            List<ICloudItem> workItems = await DiscoverAsync(
                handleRef,
                items,
                ListBehavior.ShowAllVersions,
                token.Token,
                AddToTotals);

            // Send blocks the discovery until the dialog has taken the increment, and a cancelled
            // dialog cancels the token here as well.
            void AddToTotals(ulong inc, ulong incSize)
            {
                context.Send(_ =>
                {
                    dialog.TotalCount += inc;
                    dialog.TotalSize += incSize;
                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);
            }
            token.Token.ThrowIfCancellationRequested();

            // Total byte count of the work list, used below to turn completed bytes into a
            // percentage.
            long totalBytes = workItems.Sum(item => item.Size ?? 0);

            // Incremented with Interlocked from the parallel tasks and read by the progress
            // callback.
            long itemsSoFar = 0;
            bool overwriteAll = behavior.HasFlag(DownloadBehavior.OverwriteAll);
            // Both flags can be changed by a conflict dialog in any task, and every later task
            // then reads them.
            bool skipAll = false;

            context.Send(_ =>
            {
                dialog.Mode = OperationMode.Download;
                dialog.ShowsTimeRemaining = true;
                // The dialog value is a percentage, so the scale is fixed at 100.
                dialog.TotalValue = 100;
            }, null);

            // Uses Post rather than Send, so download threads do not wait for the UI. For example,
            // 50 MB done of 200 MB sets the value to 25. The return value tells the caller whether
            // cancellation was requested.
            Func<long, bool> OnProgress = (completed) =>
            {
                context.Post(_ =>
                {
                    if (dialog != null)
                    {
                        if (totalBytes > 0)
                        {
                            dialog.Value = (ulong)(completed * 100) / (ulong)totalBytes;
                        }
                        dialog.Size = (ulong)completed;
                        dialog.Count = (ulong)itemsSoFar;
                        if (dialog.IsCancelled)
                        {
                            if (token != null)
                            {
                                token.Cancel();
                            }
                        }
                    }
                }, null);

                return (token != null) && token.IsCancellationRequested;
            };

            // Built with the item count and OnProgress; each task reports its item's final size
            // through SetProgress(idx, size).
            ParallelState parallel = new ParallelState(workItems.Count, OnProgress);
            // Downloads one work item chosen by its index in workItems.
            async Task Task(int idx)
            {
                MountBlobItem mountBlobItem;
                FileStream fileStream;
                ProgressAwareStream progressAwareStream;

                // =======================================
                // 1) Determine target file name
                // =======================================
                ICloudItem item = workItems[idx];
                // The path is taken relative to the first selected item's parent, so the folder
                // structure below the selection is recreated under target.
                string relativeName = GetRelativePath((ICloudBlobItem)item, items[0].Parent);

                if (item is BlobItem blobItem)
                {
                    Blob blob = blobItem.Blob;
                    // Path.GetFileNameWithoutExtension drops any directory part, so a snapshot of
                    // "dir/report.txt" becomes "report-<round-trip timestamp>.txt" directly under
                    // target.
                    if (blob.Properties.Snapshot != null)
                    {
                        relativeName = string.Format(
                            "{0}-{1}{2}",
                            Path.GetFileNameWithoutExtension(relativeName),
                            blob.Properties.Snapshot.Value.ToString("o", System.Globalization.CultureInfo.InvariantCulture),
                            Path.GetExtension(relativeName));
                    }
                }

                string target1;
                // The converted name is joined to the target folder; it may still climb out
                // through relative segments, which is checked below.
                target1 = Path.Combine(target, BlobHelper.BlobNameToFileName(relativeName));

                context.Send(_ =>
                {
                    // The dialog label uses the first selected item's name, not this item's
                    // parent.
                    dialog.ItemPath = string.Format("{0}:{1}", FormatHelper.FormatEllipsis(items[0].Name, 10), relativeName);
                }, null);

                token.Token.ThrowIfCancellationRequested();

                try
                {
                    // ========================================================================
                    // 2) Create directory if necessary and check for existing item conflicts
                    // ========================================================================
                    if (!IsWithinFolder(target1, target))
                    {
                        // Blob names containing segments such as ".." could resolve outside
                        // target, so they are rejected before any directory or file is created.
                        throw new IOException(string.Format("The blob name '{0}' resolves to a path outside of '{1}'.", relativeName, target));
                    }

                    // Creates every missing folder level for nested blob paths.
                    Directory.CreateDirectory(Path.GetDirectoryName(target1));

                    FileInfo fileInfo = new FileInfo(target1);
                    // A conflict arises only when the file exists and no overwrite-all answer has
                    // been given.
                    if (!overwriteAll && fileInfo.Exists)
                    {
                        bool skip = false;
                        if (!skipAll)
                        {
                            // Locking serializes conflict prompts across parallel tasks, and Send
                            // blocks until the user answers. A task waiting on the lock still sees
                            // any all-answer given before it continues.
                            lock (context)
                            {
                                context.Send(_ =>
                                {
                                    if (dialog.ShowFileConflictDialog(item.Name, target1, fileInfo.LastWriteTime, fileInfo.Length, item.LastModifiedUtc.ToLocalTime(), item.Size, false, out skip, out bool all, out bool yes) == DialogResult.Cancel)
                                    {
                                        token.Cancel();
                                    }

                                    // An "all" answer updates the shared flags, so later tasks
                                    // overwrite or skip without asking again.
                                    if (all)
                                    {
                                        if (yes)
                                        {
                                            overwriteAll = true;
                                        }
                                        else
                                        {
                                            skipAll = true;
                                        }
                                    }
                                }, null);
                            }

                            token.Token.ThrowIfCancellationRequested();
                        }

                        // A skipped item is treated as finished: it counts toward itemsSoFar and
                        // reports its full size as progress.
                        if (skip | skipAll)
                        {
                            Interlocked.Increment(ref itemsSoFar);
                            if (parallel.SetProgress(idx, item.Size ?? 0))
                                token.Cancel();
                            return;
                        }
                    }

                    // ========================================================================
                    // 3) Download to physical file, possibly with "ProgressAwareStream"
                    //    wrapper on top of "FileStream".
                    // ========================================================================
                    fileStream = new FileStream(target1 + ".download", FileMode.OpenOrCreate, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete);
                    // The side file is disposed even when the download throws, so the finally
                    // below can release it before cleanup or a retry.
                    try
                    {
                        // A longer leftover side file is cut to the blob's length; the blocks a
                        // resumed download already holds stay.
                        fileStream.SetLength(item is BlobItem ? ((BlobItem)item).Blob.Properties.Length : 0);
                        // Blob items are fetched directly; mount items are wrapped so the stream
                        // reports progress through the same callback.
                        if (item is BlobItem blobItem2)
                        {
                            // Passing the snapshot fetches that version's content rather than the
                            // current blob.
                            await blobItem2.Blob.GetAsync(fileStream, blobItem2.Blob.Properties.Snapshot, OnProgress);
                        }
                        else if (item is MountBlobItem mountItem)
                        {
                            mountBlobItem = mountItem;
                            progressAwareStream = new ProgressAwareStream(fileStream, OnProgress);
                            try
                            {
                                await mountBlobItem.DownloadAsync(progressAwareStream);
                            }
                            finally
                            {
                                progressAwareStream?.Dispose();
                            }
                        }
                    }
                    finally
                    {
                        if (fileStream != null)
                        {
                            fileStream.Dispose();
                        }
                    }

                    // ====================================
                    // 4) Optionally decompress gzip
                    // ====================================
                    if (!(item is IMountItem) && "gzip".Equals(((BlobItem)item).Blob.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                    {
                        // Any decompression failure is logged and rethrown to the item-level
                        // handler below.
                        try
                        {
                            // Reopens the finished side file for reading the compressed bytes.
                            fileStream = new FileStream(target1 + ".download", FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete);
                            try
                            {
                                GZipStream gzipStream = new GZipStream(fileStream, CompressionMode.Decompress);
                                try
                                {
                                    // FileMode.Create replaces any existing file at the final path
                                    // with the decompressed content.
                                    using (var fileStream2 = new FileStream(target1, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                                    {
                                        await gzipStream.CopyToAsync(fileStream2);
                                        await gzipStream.FlushAsync();
                                    }
                                    // The local file takes the blob's last-modified time.
                                    FileHelper.SetFileTimes(target1, item.LastModifiedUtc);
                                }
                                finally
                                {
                                    if (gzipStream != null)
                                    {
                                        gzipStream.Dispose();
                                    }
                                }
                            }
                            finally
                            {
                                if (fileStream != null)
                                {
                                    fileStream.Dispose();
                                }
                            }
                            // The side file is removed only after decompression has completed.
                            FileHelper.Delete(target1 + ".download");
                        }
                        catch (Exception ex)
                        {
                            Log.Exception(ex);
                            throw;
                        }
                    }
                    else
                    {
                        // fileInfo was read before the download. An existing file is deleted first
                        // because File.Move fails when the destination exists.
                        if (fileInfo.Exists)
                        {
                            FileHelper.Delete(target1);
                        }

                        File.Move(target1 + ".download", target1);
                        FileHelper.SetFileTimes(target1, item.LastModifiedUtc);
                    }
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                    // Cancellation is rethrown instead of being handled as a per-item error, which
                    // stops the parallel loop.
                    if (ExceptionHelper.IsCanceled(exc))
                    {
                        token.Cancel();
                        token.Token.ThrowIfCancellationRequested();
                    }
                    // With CreateEmptyFiles, a failed item leaves an empty file in its place, but
                    // only inside target.
                    if (behavior.HasFlag(DownloadBehavior.CreateEmptyFiles) && IsWithinFolder(target1, target))
                    {
                        File.Create(target1).Close();
                    }
                    else if (workItems.Count > 1)
                    {
                        // Serializes error dialogs across tasks. Choosing Cancel stops the whole
                        // download; otherwise the task continues with the next item.
                        lock (context)
                        {
                            context.Send(_ =>
                            {
                                if (dialog.ShowErrorDialog(exc, relativeName) == DialogResult.Cancel)
                                {
                                    token.Cancel();
                                }
                            }, null);
                            token.Token.ThrowIfCancellationRequested();
                        }
                    }
                    else
                    {
                        // A single-item download passes its error on to the caller.
                        throw;
                    }
                }

                // Reached after success or a handled error, so progress still advances when an
                // item failed.
                Interlocked.Increment(ref itemsSoFar);
                parallel.SetProgress(idx, item.Size ?? 0);
            }

            // ===================================================
            // 5) Set up parallel items to download
            // ===================================================
            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, Task, token.Token);
        }

        /// <summary>
        /// Checks that path resolves inside folder. The trailing separator stops "C:\data2\x" from
        /// matching folder "C:\data". An empty folder means the current directory, and the
        /// comparison ignores case.
        /// </summary>
        private static bool IsWithinFolder(string path, string folder)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
