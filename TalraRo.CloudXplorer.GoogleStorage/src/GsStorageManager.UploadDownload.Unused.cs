/*
 * Copies files between the local disk and cloud storage in parallel while a progress dialog shows
 * counts, sizes and a percentage. The two interface methods forward to DownloadDirectoryAsync and
 * UploadDirectoryAsync. Each of these first expands the selected items into a flat work list and
 * sizes the dialog, then runs a bounded parallel loop over the list's indices. Workers update the
 * dialog through SynchronizationContext.Send and ask about existing targets, with an apply-to-all
 * choice kept in shared flags. They record per-index byte progress in a ParallelState. Failures on
 * multi-item operations let the user continue or stop, while single-item failures are rethrown.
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
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {
        /// <summary>
        /// Turns the names into an array and passes only the raw window handle, which the upload
        /// path uses as the owner for shell deletes.
        /// </summary>
        async Task IStorageManager.UploadAsync(HandleRef handleRef, IEnumerable<string> fileSystemNames, ICloudBlobItem target, UploadBehavior behavior, CancellationTokenSource token, SynchronizationContext context, OperationsProgressDialog dialog, bool compress, bool forceOverwrite, object state)
        {
            await UploadDirectoryAsync(handleRef.Handle, fileSystemNames.ToArray(), target, behavior, token, context, dialog, compress, forceOverwrite, state);
        }

        /// <summary>
        /// Wraps the single source and the target folder in one-element arrays, so the target
        /// directory becomes the base for every local relative path.
        /// </summary>
        async Task IStorageManager.DownloadAsync(HandleRef handleRef, ICloudItem source, string target, DownloadBehavior behavior, CancellationTokenSource token, SynchronizationContext context, OperationsProgressDialog dialog)
        {
            await DownloadDirectoryAsync(handleRef, new[] { source }, behavior, token, context, dialog, new FileSystemInfo[] { new DirectoryInfo(target) });
        }
        
        /// <summary>
        /// Expands the cloud items into files, then downloads each one to a path under targetItems,
        /// creating folders, decompressing gzipped objects and optionally copying the timestamp.
        /// </summary>
        internal async Task DownloadDirectoryAsync(HandleRef handleRef, ICloudItem[] items, DownloadBehavior behavior, CancellationTokenSource token, SynchronizationContext context, OperationsProgressDialog dialog, FileSystemInfo[] targetItems)
        {
            // These flags are captured locals shared by all workers and are only written inside
            // Send callbacks on the UI thread. With the Overwrite flag set, no overwrite prompt
            // ever appears.
            bool overwriteAll = behavior.HasFlag(DownloadBehavior.Overwrite), skipAll = false;
            // Discovery reports count and size increments as it finds files. Each increment is
            // marshalled to the UI thread, and a cancel click on the dialog cancels the token.
            List<ICloudItem> workItems = await DiscoverAsync(handleRef, items, ListBehavior.Files, token.Token, (inc, incSize) => context.Send(_ =>
            {
                dialog.TotalCount += inc;
                dialog.TotalSize += incSize;
                if (dialog.IsCancelled) token.Cancel();
            }, null));
            // Stops before any transfer if the user cancelled during discovery.
            token.Token.ThrowIfCancellationRequested();

            long totalBytes = 0, itemsSoFar = 0;
            // The percentage denominator; for example, files of 100, 200 and 700 bytes give 1000.
            totalBytes = workItems.Sum(x => x.Properties.Length);
            context.Send(_ =>
            {
                dialog.Mode = OperationMode.Normal;
                dialog.ShowsTimeRemaining = true;
                // With TotalValue at 100, Value is a plain percentage.
                dialog.TotalValue = 100;
            }, null);

            // Receives the combined byte count over all indices and answers whether cancellation
            // has been requested. For example, 250 completed of 1000 total gives Value 25.
            Func<long, bool> onProgress = completed =>
            {
                context.Send(_ =>
                {
                    // Skipped when every file is empty, so there is no division by zero.
                    if (totalBytes > 0)
                    {
                        dialog.Value = (ulong) (completed*100)/(ulong) totalBytes;
                    }
                    dialog.Size = (ulong) (completed);
                    // CompareExchange with 0 and 0 reads itemsSoFar atomically without changing
                    // it.
                    dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                    if (dialog.IsCancelled) token.Cancel();
                }, null);
                return token.IsCancellationRequested;
            };

            // This state is sized by workItems.Count, matching the indices the loop uses.
            ParallelState parallel = new ParallelState(workItems.Count, onProgress);

            // Up to TaskHelper.DownloadDop workers run at once; each works on one index, so it
            // touches only its own progress slot.
            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, async idx =>
            {
                token.Token.ThrowIfCancellationRequested();

                ICloudItem fi = workItems[idx];
                string relativeName = FileHelper.GetRelativePath(fi, targetItems);

                // A missing local file needs no question; an existing one is prompted for unless
                // overwriting all.
                if (!File.Exists(FileHelper.AdjustFileName(relativeName)))
                {
                    context.Send(_ =>
                                     {
                                         dialog.ItemPath = relativeName;
                                         if (totalBytes > 0) dialog.Value = (ulong)(parallel.TotalBytes * 100) / (ulong)totalBytes;
                                         dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                         if (dialog.IsCancelled) token.Cancel();

                                     }, null);
                }
                else if (!overwriteAll)
                {
                    bool skip = false;
                    if (!skipAll)
                    {
                        // Send blocks this worker until the prompt is answered. The flags are
                        // re-read inside the callback because another worker may already have
                        // chosen apply-to-all while this one waited.
                        context.Send(_ =>
                                         {
                                             if (token.IsCancellationRequested || overwriteAll || skipAll)
                                             {
                                                 return;
                                             }

                                             bool applyToAll;

                                             // Cancel stops everything, Ignore skips this file,
                                             // and any other answer overwrites. Ignore with
                                             // apply-to-all sets skipAll; overwrite with
                                             // apply-to-all sets overwriteAll. After Cancel, the
                                             // worker falls through and stops at the cancellation
                                             // check before writing.
                                             switch (TaskDialogHelper.RequestOverwriteFile(dialog.Handle, relativeName, out applyToAll))
                                             {
                                                 case DialogResult.Cancel:
                                                     token.Cancel();
                                                     break;
                                                 case DialogResult.Ignore:
                                                     skip = true;
                                                     break;
                                             }

                                             skipAll = skip && applyToAll;
                                             overwriteAll = !skip && applyToAll;
                                         } , null);
                    }

                    // A skipped file still counts as done, and its full length is recorded, so the
                    // percentage can reach 100.
                    if (skip || skipAll)
                    {
                        Interlocked.Increment(ref itemsSoFar);
                        // A true result from SetProgress is taken as a request to cancel.
                        if (parallel.SetProgress(idx, fi.Properties.Length))
                        {
                            token.Cancel();
                        }

                        return;
                    }
                }
                
                context.Send(_ =>
                                 {
                                     dialog.ItemPath = relativeName;
                                     if (totalBytes > 0) dialog.Value = (ulong)(parallel.TotalBytes * 100) / (ulong)totalBytes;
                                     dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                     if (dialog.IsCancelled) token.Cancel();

                                 }, null);

                // This is the last check before folders are created and any existing file is
                // truncated.
                token.Token.ThrowIfCancellationRequested();

                // Creates any missing parent folders and does nothing for ones that exist.
                Directory.CreateDirectory(Path.GetDirectoryName(relativeName));

                try
                {
                    // ProgressAwareStream reports the bytes read so far into this index's slot.
                    Stream sourceStream = new ProgressAwareStream(new ObjectStream<ICloudItem>(fi, true), (l => parallel.SetProgress(idx, l)));
                    GZipStream gzStream = null;

                    try
                    {
                        // Gzipped objects are inflated while writing. SetupDecompression hands
                        // back the GZipStream separately so the finally block can dispose it too.
                        if (GsObject.IsGzipped(fi))
                        {
                            sourceStream = SetupDecompression(sourceStream, out gzStream, fi);
                        }
                        
                        // File.Create truncates an existing file, which is how an overwrite
                        // happens.
                        using (FileStream targetStream = File.Create(relativeName))
                        {
                            await sourceStream.CopyToAsync(targetStream);
                            await targetStream.FlushAsync();
                        }

                    }
                    finally
                    {
                        // Both streams are released even when the copy throws.
                        sourceStream.Dispose();
                        if (gzStream != null) gzStream.Dispose();
                    }

                    // With SetTimestamp, the local last write time is set to the cloud item's
                    // LastModified.
                    if (behavior.HasFlag(DownloadBehavior.SetTimestamp))
                    {
                        File.SetLastWriteTimeUtc(relativeName, fi.Properties.LastModified);
                    }
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);

                    // A cancellation-type failure cancels the token and ends the loop instead of
                    // showing an error prompt.
                    if (ExceptionHelper.IsCanceled(exc))
                    {
                        token.Cancel();
                        token.Token.ThrowIfCancellationRequested();
                    }

                    // This checks the number of selected items, not discovered files. With several
                    // items the user chooses Yes to continue or No to stop; a single selected item
                    // rethrows.
                    if (items.Length > 1)
                    {
                        context.Send(_ =>
                                         {
                                             if (token.IsCancellationRequested) return;

                                             // The error mode and paused timer last only while the
                                             // box is open, so the time-remaining estimate does
                                             // not absorb the wait.
                                             dialog.Mode = OperationMode.Error;
                                             dialog.SuspendTimer();

                                             if (TaskDialogMessageBox.Show(dialog.Handle, 
                                                 String.Format(Properties.Error.ErrorDuringDownload, ExceptionHelper.GetExceptionMessage(exc), relativeName), 
                                                 Properties.Resources.CloudXplorer,
                                                 MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                             {
                                                 token.Cancel();
                                             }

                                             dialog.ResumeTimer();
                                             dialog.Mode = OperationMode.Normal;
                                         }, null);

                        // Ends this worker if the user chose to stop.
                        token.Token.ThrowIfCancellationRequested();
                    }
                    else
                    {
                        throw;
                    }
                }

                // Also runs after a failure the user chose to continue past, so that file still
                // counts as finished.
                Interlocked.Increment(ref itemsSoFar);
                parallel.SetProgress(idx, fi.Properties.Length);
            }, token.Token);
        }
        
        /// <summary>
        /// Expands local paths into entries, creates folders for directories and uploads files as
        /// objects. Before each upload it sets content headers from an existing object, default
        /// attributes and name-based fallbacks. It can optionally gzip the file through a temporary
        /// file.
        /// </summary>
        internal async Task UploadDirectoryAsync(IntPtr owner, string[] items, ICloudBlobItem target, UploadBehavior behavior, CancellationTokenSource token, SynchronizationContext context, OperationsProgressDialog dialog, bool compress, bool forceOverwrite, object state)
        {
            // Directory entries in this list are turned into cloud folders further down.
            List<FileSystemInfo> workItems = Discover(owner, items, ListBehavior.Files, token.Token);
            // Each selected path, even a directory, becomes the base for computing relative names.
            FileSystemInfo[] parentDirectory = items.Select(x => (FileSystemInfo) new FileInfo(x)).ToArray();

            token.Token.ThrowIfCancellationRequested();

            long totalBytes = 0, itemsSoFar = 0;
            // Without ShowsProgress, totalBytes stays 0 and the percentage is never set.
            if (dialog.ShowsProgress)
            {
                context.Send(
                    e =>
                        {
                            dialog.Mode = OperationMode.Normal;
                            dialog.ShowsTimeRemaining = true;
                            dialog.TotalValue = 100;
                        }
                    , null);
                // Only FileInfo entries add to the total, since directories carry no bytes to
                // upload.
                totalBytes = workItems.OfType<FileInfo>().Sum(x => x.Length);
            }

            // Unlike the download callback, this one only updates the dialog and its cancel check.
            ParallelState parallel = new ParallelState(workItems.Count, completed => context.Send(e =>
            {
                if (totalBytes > 0) dialog.Value = (ulong) (completed*100)/(ulong) totalBytes;
                dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                if (dialog.IsCancelled) token.Cancel();
            }, null));
            // Both start false, so every existing object is prompted for until an apply-to-all
            // answer.
            bool overwriteAll = false, skipAll = false;

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop, async idx =>
            {
                token.Token.ThrowIfCancellationRequested();

                FileSystemInfo fi = workItems[idx];
                string relativeName = FileHelper.GetRelativePath(fi, parentDirectory);
                string objectName = FileHelper.AdjustObjectName(relativeName);

                // A directory only creates its folder, sends a change notification and returns
                // without counting or progress.
                if (fi.Attributes.HasFlag(FileAttributes.Directory))
                {
                    GsFolder targetFolder = ObjectHelper.GetTargetFolder(target, objectName);
                    await targetFolder.CreateAsync();
                    NotificationManager.ChangeNotify(NotificationEvent.FolderCreated, new FolderItem(targetFolder));
                    return;
                }
                else
                {
                    GsObject targetObj = ObjectHelper.GetTargetObject(target, objectName);

                    context.Send(e =>
                                     {
                                         dialog.ItemPath = fi.FullName;
                                         // Shows the target as the target name and the object's
                                         // relative path, joined by a colon.
                                         dialog.TargetPath = string.Format("{0}:{1}",
                                                                           target.Name, target.Connection.GetRelativePath(new ObjectItem(targetObj), target));
                                         if (dialog.ShowsProgress && totalBytes > 0) dialog.Value = (ulong)(parallel.TotalBytes * 100) / (ulong)totalBytes;
                                         dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                         if (dialog.IsCancelled) token.Cancel();

                                     }, null);

                    token.Token.ThrowIfCancellationRequested();

                    try
                    {
                        if (!overwriteAll)
                        {
                            // Existence is checked against storage only while overwriteAll is off.
                            if (await targetObj.ExistsAsync())
                            {
                                bool skip = false;

                                if (!skipAll)
                                {
                                    // Workers take turns on this lock, so only one overwrite
                                    // prompt is pending at a time.
                                    lock (context)
                                    {
                                        context.Send(e =>
                                                         {
                                                             if (token.IsCancellationRequested || overwriteAll || skipAll)
                                                             {
                                                                 return;
                                                             }

                                                             bool applyToAll;

                                                             switch (
                                                                 TaskDialogHelper.RequestOverwriteObject(dialog.Handle,
                                                                                                         relativeName, out applyToAll))
                                                             {
                                                                 case DialogResult.Cancel:
                                                                     token.Cancel();
                                                                     break;
                                                                 case DialogResult.Ignore:
                                                                     skip = true;
                                                                     break;
                                                             }

                                                             skipAll = skip && applyToAll;
                                                             overwriteAll = !skip && applyToAll;
                                                         }, null);
                                    }

                                    token.Token.ThrowIfCancellationRequested();
                                }

                                // A skipped file is counted and its full length recorded, as on
                                // the download side.
                                if (skip || skipAll)
                                {
                                    Interlocked.Increment(ref itemsSoFar);
                                    if (parallel.SetProgress(idx, ((FileInfo) fi).Length))
                                    {
                                        token.Cancel();
                                    }

                                    return;
                                }
                            }
                        }

                        // When replacing a known object, its five content headers are carried over
                        // to the new one.
                        if (forceOverwrite && state is ObjectItem)
                        {
                            GsObject obj = ((ObjectItem) state).Object;
                            targetObj.Properties.ContentType = obj.Properties.ContentType;
                            targetObj.Properties.ContentEncoding = obj.Properties.ContentEncoding;
                            targetObj.Properties.ContentLanguage = obj.Properties.ContentLanguage;
                            targetObj.Properties.CacheControl = obj.Properties.CacheControl;
                            targetObj.Properties.ContentDisposition = obj.Properties.ContentDisposition;
                        }

                        // Non-empty default attributes for the target location override the copied
                        // headers.
                        DefaultAttributes attrs = IoC.Resolve<DefaultAttributesManager>().GetRecursive(new ObjectItem(targetObj));

                        if (attrs != null)
                        {
                            if (!String.IsNullOrEmpty(attrs.ContentType))
                            {
                                targetObj.Properties.ContentType = attrs.ContentType;
                            }
                            if (!String.IsNullOrEmpty(attrs.ContentEncoding))
                            {
                                targetObj.Properties.ContentEncoding = attrs.ContentEncoding;
                            }
                            if (!String.IsNullOrEmpty(attrs.ContentLanguage))
                            {
                                targetObj.Properties.ContentLanguage = attrs.ContentLanguage;
                            }
                            if (!String.IsNullOrEmpty(attrs.CacheControl))
                            {
                                targetObj.Properties.CacheControl = attrs.CacheControl;
                            }
                            if (!String.IsNullOrEmpty(attrs.ContentDisposition))
                            {
                                // For example, "attachment; filename=$FILENAME" becomes
                                // "attachment; filename=report.csv" for an object named
                                // report.csv.
                                targetObj.Properties.ContentDisposition = attrs.ContentDisposition.Replace("$FILENAME", targetObj.Name);
                            }
                        }

                        // Name-based fallbacks apply only to headers still empty after the steps
                        // above.
                        if (String.IsNullOrEmpty(targetObj.Properties.ContentType))
                        {
                            targetObj.Properties.ContentType = ContentTypeManager.GetContentType(fi.Name);
                        }

                        if (String.IsNullOrEmpty(targetObj.Properties.CacheControl))
                        {
                            targetObj.Properties.CacheControl = CacheControlManager.GetCacheControl(fi.Name);
                        }


                        // When compressing, the gzip data goes to a temporary file and that file
                        // is uploaded; otherwise the original file is read directly.
                        string tmpFile = compress ? Path.GetTempFileName() : fi.FullName;

                        // ReadWrite is needed to write the compressed bytes. FileShare.Delete
                        // allows the file to be deleted while it is still open.
                        FileStream sourceStream = new FileStream(tmpFile, FileMode.Open,
                                                                 compress ? FileAccess.ReadWrite : FileAccess.Read,
                                                                 FileShare.Read | FileShare.Delete);

                        if (compress)
                        {
                            // Overrides any encoding set earlier, since the body really is gzip.
                            targetObj.Properties.ContentEncoding = "gzip";

                            // The GZipStream is created with leaveOpen true, so disposing it
                            // writes the gzip ending without closing sourceStream, which is then
                            // rewound and uploaded.
                            using (
                                FileStream file = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read,
                                                                 FileShare.Read))
                            using (
                                GZipStream stream = new GZipStream(sourceStream, CompressionMode.Compress, true))
                            {
                                await file.CopyToAsync(stream);
                                await stream.FlushAsync();
                            }

                            sourceStream.Position = 0;
                            // Adjusts the shared total by the size change so the percentage
                            // follows the bytes actually sent. For example, a 1000-byte file
                            // compressed to 300 lowers totalBytes by 700.
                            Interlocked.Add(ref totalBytes, sourceStream.Length - ((FileInfo) fi).Length);
                        }

                        // The object length is the size of the stream being sent, compressed or
                        // not.
                        targetObj.Properties.Length = sourceStream.Length;

                        try
                        {
                            // Upload progress goes into this index's slot in the same way as
                            // download reads.
                            await targetObj.PutAsync(sourceStream, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                            if (behavior.HasFlag(UploadBehavior.DeleteOnSuccess))
                            {
                                // The local source is deleted only after PutAsync completed
                                // without throwing.
                                ShellFileOperationHelper.DeleteFiles(owner, new[] {fi.FullName}, true, true);
                            }

                            NotificationManager.ChangeNotify(NotificationEvent.ObjectCreated, new ObjectItem(targetObj));
                        }
                        finally
                        {
                            // Runs whether or not the upload succeeded, so the temporary file
                            // never outlives this item.
                            sourceStream.Close();
                            if (compress) FileHelper.Delete(tmpFile);
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Exception(exc);

                        // Cancellation-type failures end the loop instead of prompting.
                        if (ExceptionHelper.IsCanceled(exc))
                        {
                            token.Cancel();
                            token.Token.ThrowIfCancellationRequested();
                        }

                        if (items.Length > 1)
                        {
                            // Error prompts take the same lock as overwrite prompts, so they never
                            // overlap.
                            lock (context)
                            {
                                context.Send(e =>
                                                 {
                                                     if (token.IsCancellationRequested) return;

                                                     dialog.Mode = OperationMode.Error;
                                                     dialog.SuspendTimer();

                                                     if (TaskDialogMessageBox.Show(dialog.Handle,
                                                         String.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(exc), relativeName),
                                                         Properties.Resources.CloudXplorer,
                                                         MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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
                        {
                            throw;
                        }
                    }
                }

                // Records the file's original length as its finished progress.
                Interlocked.Increment(ref itemsSoFar);
                parallel.SetProgress(idx, ((FileInfo) fi).Length);
            });
        }
    }
}
