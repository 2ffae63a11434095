/*
 * Downloads a set of cloud items into a local folder while a progress dialog shows counts, sizes
 * and percent done. DownloadAsync shows the dialog in preflight mode and passes a callback that
 * adds the item counts and sizes found during discovery. DownloadPerformAsync expands the
 * selection with DiscoverAsync, switches the dialog to percent mode, and then downloads the items
 * in parallel. Every dialog access goes through SynchronizationContext.Send, so the caller must
 * run on a context that owns the dialog. The dialog's cancel button and the overwrite and error
 * prompts all stop the work through one shared CancellationTokenSource.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Mount;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public partial class S3StorageManager : IStorageManager
    {
        #region Download
        /// <summary>
        /// Downloads items to the specified directory and its subdirectories.
        /// </summary>
        /// <param name="handleRef">A reference to the caller owner window's handle.</param>
        /// <param name="items">The items to download.</param>
        /// <param name="behavior">A behavior flag specifying how to execute the operation.</param>
        /// <param name="target">The target directory.</param>
        public async Task DownloadAsync(HandleRef handleRef, ICloudItem[] items,
            DownloadBehavior behavior, ICloudItem source, string target)
        {
            // One token source is shared by discovery, the progress callbacks and every parallel
            // download, so cancelling it anywhere stops all of them.
            var token = new CancellationTokenSource();
            // Captured here because the later work runs without the caller's context, and all
            // dialog updates are marshalled back to it with Send.
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog(StorageOperationType.Download, OperationMode.Preflight);

            // The dialog is shown before discovery starts, so it is already visible while the
            // listing runs.
            context.Send(delegate { dialog.SilentShow(handleRef); }, null);

            // Called during discovery with the number and total size of newly found items; the
            // running totals grow as listing proceeds, and a cancel click on the dialog stops
            // discovery.
            Action<ulong, ulong> callback = (inc, incSize) => context.Send(
                _ =>
                {
                    dialog.TotalCount += inc;
                    dialog.TotalSize += incSize;
                    if (dialog.IsCancelled) token.Cancel();
                }
                , null
            );

            // ConfigureAwait(false) is enough because the rest of the work reaches the dialog only
            // through the captured context.
            await DownloadPerformAsync(handleRef, items, behavior, token, context, dialog, source, target, callback).ConfigureAwait(false);
        }

        async Task DownloadPerformAsync(HandleRef handleRef, ICloudItem[] items, DownloadBehavior behavior,
            CancellationTokenSource token, SynchronizationContext context, OperationsProgressDialog dialog,
            ICloudItem source, string target, Action<ulong, ulong> discoverCallback)
        {
            // ListBehavior.Blobs flattens the selection into one list of downloadable entries, and
            // each entry gets its own index in the parallel loop.
            var workItems = await DiscoverAsync(handleRef, items, ListBehavior.Blobs, token.Token,
                discoverCallback);
            token.Token.ThrowIfCancellationRequested();

            // Start download

            long itemsSoFar = 0;
            // Items with no known size count as zero; when the total is zero, the percent bar is
            // left alone.
            var totalBytes = workItems.Sum(p => p.Size ?? 0);

            context.Send(delegate
            {
                dialog.Mode = OperationMode.Normal;
                dialog.ShowsTimeRemaining = true;
                dialog.TotalValue = 100; // with this, it becomes a determinated (progress bar) operation
            }, null);

            // Receives the combined byte count of all downloads. For example, 100 bytes of 400
            // total sets Value to 25. The return value tells the caller whether to stop.
            Func<long, bool> progress = completed =>
            {
                context.Send(
                    _ =>
                    {
                        if (totalBytes > 0) dialog.Value = (ulong)((completed * 100) / totalBytes);
                        dialog.Size = (ulong)completed;
                        // CompareExchange with 0 and 0 only reads the counter atomically, because
                        // the parallel workers increment it.
                        dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                        if (dialog.IsCancelled) token.Cancel();
                    }, null);
                return token.IsCancellationRequested;
            };

            // overwriteAll and skipAll can change after a prompt, and later items read the new
            // values so the user is not asked again.
            bool overwriteAll = behavior.HasFlag(DownloadBehavior.OverwriteAll);
            bool skipAll = false;
            // Keeps progress for each item index and reports the combined count through the
            // progress callback.
            var parallel = new ParallelState(workItems.Count, progress);

            // Runs the downloads over item indexes with the degree of parallelism set by
            // TaskHelper.DownloadDop, and completes only after every item is done or the token is
            // cancelled.
            await
                ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, async idx =>
                {
                    var item = workItems[idx];
                    // Every work item is cast to ICloudBlobItem, so discovery must return only
                    // such items.
                    var relativeName = GetRelativePath((ICloudBlobItem)item, source);
                    if (item is ObjectItem)
                    {
                        var obj = ((ObjectItem)item).Object;
                        // A version id other than "null" is only available if we're downloading specific file or previous version
                        if (!behavior.HasFlag(DownloadBehavior.Nested))
                        {
                            // Only for a top-level (non-nested) selection of a version that is not
                            // live, the version id is put into the file name.
                            // Path.GetFileNameWithoutExtension drops any folder part, so
                            // "docs/a.txt" with version "v1" becomes "a-v1.txt" directly under the
                            // target.
                            if (obj.Properties.IsLive.HasValue)
                            {
                                if (!obj.Properties.IsLive.Value && !string.IsNullOrEmpty(obj.Properties.VersionId))
                                    // On selecting "Download previous version ...", we need to use the version id in order
                                    // to avoid name collision in the useful situation where you were to download multiple
                                    // previous versions of the same key. 
                                    relativeName = string.Format("{0}-{1}{2}",
                                        Path.GetFileNameWithoutExtension(relativeName),
                                        ObjectHelper.ObjectNameToFileName(obj.Properties.VersionId),
                                        Path.GetExtension(relativeName)); // C:\Path\file-version.ext
                            }
                        }
                    }
                    // The object name is turned into a file name before it is combined, so the
                    // check below tests the real local path.
                    var targetFileName = Path.Combine(target, ObjectHelper.ObjectNameToFileName(relativeName));

                    context.Send(delegate
                    {
                        if (item is IMountItem)
                        {
                            var mountItem = (IMountItem)item;

                            // Mounted items show their mount point name and path; other items show
                            // the source name cut to 10 characters plus the relative name.
                            dialog.ItemPath = string.Format("{0}:{1}", ((ICloudItem)mountItem.GetMountPoint()).Name, GetPath(item));
                        }
                        else
                            dialog.ItemPath = string.Format("{0}:{1}", FormatHelper.FormatEllipsis(source.Name, 10), relativeName);

                        dialog.TargetPath = targetFileName;
                        if (totalBytes > 0) dialog.Value = (ulong)((parallel.TotalBytes * 100) / totalBytes);
                        if (dialog.IsCancelled) token.Cancel();
                    }, null);
                    // Throws here, after Send returns, so a cancel clicked on the dialog stops
                    // this item before any file is touched.
                    token.Token.ThrowIfCancellationRequested();

                    var insideTarget = false;
                    try
                    {
                        // Relative names containing ".." or rooted parts could resolve outside the
                        // target. Checking before CreateDirectory means no folder or file is
                        // created outside it.
                        insideTarget = IsWithinDirectory(target, targetFileName);
                        if (!insideTarget)
                            throw new IOException(string.Format("The item name '{0}' resolves to a path outside the target folder.", relativeName));

                        Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                        var localFile = new FileInfo(targetFileName);

                        if (!overwriteAll)
                        {
                            if (localFile.Exists)
                            {
                                var skip = false;
                                // Ask the user what to do with *this* file
                                if (!skipAll)
                                {
                                    // The lock lets only one worker show the overwrite prompt at a
                                    // time. The flags are checked again inside, because an earlier
                                    // prompt may have set them while this worker waited.
                                    lock (context)
                                    {
                                        context.Send(delegate
                                        {
                                            if (skipAll || overwriteAll || token.IsCancellationRequested) return;

                                            bool yna = false;
                                            switch (TaskDialogHelper.RequestOverwriteFile(dialog.Handle, targetFileName, out yna))
                                            {
                                                case DialogResult.Cancel:
                                                    token.Cancel();
                                                    break;
                                                case DialogResult.Ignore:
                                                    skip = true;
                                                    break;
                                                case DialogResult.OK:
                                                    break;
                                            }
                                            skipAll = skip && yna;
                                            overwriteAll = !skip && yna;
                                        }, null);
                                        token.Token.ThrowIfCancellationRequested();
                                    }
                                }

                                // A skipped file still counts as done with its full size, so the
                                // count and the percent reach their end. SetProgress returning
                                // true means cancellation was requested.
                                if (skip || skipAll)
                                {
                                    Interlocked.Increment(ref itemsSoFar);
                                    if (parallel.SetProgress(idx, item.Size ?? 0)) token.Cancel();
                                    return; // await OK
                                }
                            }
                        }

                        // Data goes to a ".download" side file first, so the existing file stays
                        // untouched until the transfer succeeds. Create truncates any leftover
                        // side file, so no earlier data past the new length is kept.
                        using (var targetStream = new FileStream(targetFileName + ".download", FileMode.Create,
                                    FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
                            if (item is ObjectItem)
                                await ((ObjectItem)item).Object.GetAsync(targetStream, p => parallel.SetProgress(idx, p));
                            else if (item is MountBlobItem)
                            {
                                var fi = (MountBlobItem)item;

                                using (var progressStream = new ProgressAwareStream(targetStream,
                                    p => parallel.SetProgress(idx, p)))
                                    await fi.DownloadAsync(progressStream);
                            }

                        // Only non-mounted objects are checked for gzip content encoding. The side
                        // file holds the compressed bytes, and progress is based on those bytes.
                        if (!(item is IMountItem) && "gzip".Equals(((ObjectItem)item).Object.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                // We can't decompress the input stream directly (compressed),
                                // because we don't know the real size of the file to show progress
                                // to CloudXplorer, and that way there's no way of showing the progress stream either.
                                // So what we do is we download the whole file and immediately afterwards ungzip it.
                                using (var sourceStream = new FileStream(targetFileName + ".download", FileMode.Open, FileAccess.Read,
                                            FileShare.Read | FileShare.Delete))
                                using (var decompressedStream = new GZipStream(sourceStream, CompressionMode.Decompress))
                                    using (var targetStream = new FileStream(targetFileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite)) {
                                        // Decompresses into the final file name. FileMode.Create
                                        // replaces any existing file, so it is not deleted first
                                        // on this path.
                                        await decompressedStream.CopyToAsync(targetStream);
                                        await decompressedStream.FlushAsync();
                                    }
                                // The local modified time is set to the object's time only after
                                // the data is fully written.
                                FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                                FileHelper.Delete(targetFileName + ".download");
                            } catch (Exception exception)
                            {
                                // A failed decompression is logged and passed on, so the item is
                                // handled as a failed download. The ".download" file may stay on disk.
                                Log.Exception(exception);
                                // Rethrown so the outer handler applies the IgnoreErrors or prompt
                                // rules to this item.
                                throw;
                            }
                        }
                        else
                        {
                            // File.Move fails if the destination exists, so an existing file is
                            // deleted first. This happens only after the new data is fully in the
                            // side file.
                            if (localFile.Exists)
                                FileHelper.Delete(targetFileName);

                            File.Move(targetFileName + ".download", targetFileName);
                            FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure is logged first. A cancellation-type error cancels the
                        // shared token, so all other workers stop, and the rethrow ends this item.
                        Log.Exception(ex);
                        if (ExceptionHelper.IsCanceled(ex))
                        {
                            token.Cancel();
                            token.Token.ThrowIfCancellationRequested();
                        }
                        if (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                        {
                            // With IgnoreErrors, an empty file is left at the target name as a
                            // marker, but only when the path was verified to be inside the target
                            // folder.
                            if (insideTarget)
                                File.Create(targetFileName).Close();
                        }
                        else
                            if (workItems.Count > 1) // If not, just throw and let the app handle it
                            {
                                // With several items, the user chooses between continuing and
                                // stopping. Yes continues; any other answer cancels everything.
                                // The lock keeps this prompt from overlapping an overwrite prompt.
                                lock (context)
                                {
                                    context.Send(delegate
                                    {
                                        if (token.IsCancellationRequested) return;

                                        dialog.Mode = OperationMode.Error;
                                        // The timer is paused while the message box is open, so
                                        // the time-remaining estimate does not count the time
                                        // spent waiting for the user.
                                        dialog.SuspendTimer();
                                        if (TaskDialogMessageBox.Show(dialog.Handle,
                                                string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(ex),
                                                    relativeName),
                                                Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) !=
                                            DialogResult.Yes)
                                        {
                                            token.Cancel();
                                        }

                                        dialog.ResumeTimer();
                                        dialog.Mode = OperationMode.Normal;
                                    }, null);
                                    token.Token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                                throw;
                    }

                    // Reached after a successful download and also after an error that was ignored
                    // or that the user chose to continue past, so those items count as done.
                    Interlocked.Increment(ref itemsSoFar);
                    parallel.SetProgress(idx, item.Size ?? 0);

                }, token.Token);
            return; // wait for all download ops to complete
        }

        private static bool IsWithinDirectory(string baseDirectory, string path)
        {
            // An empty base means the current directory. A trailing separator is added so that
            // "C:\Out" does not match "C:\Outside\f". For example, "C:\Out\..\x.txt" resolves to
            // "C:\x.txt", which is not under "C:\Out\", so the result is false.
            var basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(path);
            // Full paths are compared case-insensitively, matching how Windows treats path names.
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }
        #endregion
    }
}
