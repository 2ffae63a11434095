/*
 * Uploads local files to an Azure file share and downloads cloud items, with all progress and
 * prompts going through a SynchronizationContext to an OperationsProgressDialog. An upload of one
 * item resolves its target file and sets its headers. The file may first be gzip-compressed to a
 * temporary file. It is then put in a retry loop that asks the user what to do on an HTTP 409
 * conflict. Skip, overwrite and resume choices can be remembered in flags shared by all items of
 * the operation. A download discovers items, sums their sizes and hands each index to
 * DownloadItemAsync, with ReportProgress turning completed bytes into a percentage; one
 * CancellationTokenSource carries cancellation from the dialog or from the user's choices.
 */
namespace TalraRo.CloudXplorer.AzureFiles
{
    using Common;
    using Common.Infrastructure;
    using Common.Interop;
    using Common.Logging;
    using Common.Storage;
    using Common.UI;
    using TalraRo.CloudXplorer.AzureFiles;
    using Helpers;
    using Infrastructure;
    using Microsoft.WindowsAzure.Storage;
    using Properties;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using UI;

    public partial class StorageManager : IStorageManager
    {
        private sealed partial class FileUploadState
        {
            /// <summary>
            /// Uploads the local file at the given index.
            /// </summary>
            internal async Task UploadAsync(int idx)
            {
                // Work items are cast to FileInfo, so an upload's work list must hold local files;
                // idx is also the slot this item reports to in parallel.SetProgress.
                var fi = (FileInfo)workItems[idx];

                var relativeName = FileHelper.GetRelativePath(fi, parentDirectory);

                var targetFile = FileHelper.GetTargetFile(operation.target, FileHelper.AdjustFileName(relativeName));

                // Send runs the callback synchronously on the captured context. The percentage
                // uses the bytes reported so far, e.g. 250 of 1000 total gives 25, and the
                // totalBytes guard avoids dividing by zero.
                operation.context.Send(_ => {

                    operation.dialog.ItemPath = fi.FullName;
                    operation.dialog.TargetPath = 
                        $"{operation.target.Name}:{operation.manager.GetRelativePath(new FileItem(targetFile), operation.target)}";
                    
                    if (totalBytes > 0)
                        operation.dialog.Value = (ulong) 
                            (parallel.TotalBytes * 100) / (ulong) totalBytes;
                    
                    operation.dialog.Count = (ulong) Interlocked.Read(ref itemsSoFar);
                    
                    if (operation.dialog.IsCancelled)
                        operation.token.Cancel();

                }, null);

                // The cancel request from the dialog is only recorded inside the callback; it is
                // thrown here on the worker side, before any bytes are sent.
                operation.token.Token.ThrowIfCancellationRequested();

                // Headers are layered in order: copied from the source cloud item, then replaced
                // by each non-empty default attribute, and finally ContentType and CacheControl
                // are looked up by file name only if still empty.
                if (operation.forceOverwrite && (operation.state is FileItem))
                {
                    var file = ((FileItem)operation.state).File;
                    targetFile.Properties.CacheControl = file.Properties.CacheControl;
                    targetFile.Properties.ContentDisposition = file.Properties.ContentDisposition;
                    targetFile.Properties.ContentEncoding = file.Properties.ContentEncoding;
                    targetFile.Properties.ContentLanguage = file.Properties.ContentLanguage;
                    targetFile.Properties.ContentType = file.Properties.ContentType;
                }

                DefaultAttributes attributes = IoC.Resolve<DefaultAttributesManager>()
                    .GetRecursive(new FileItem(targetFile));

                if (attributes != null)
                {
                    if (!string.IsNullOrEmpty(attributes.ContentType))
                        targetFile.Properties.ContentType = attributes.ContentType;

                    if (!string.IsNullOrEmpty(attributes.ContentEncoding))
                        targetFile.Properties.ContentEncoding = attributes.ContentEncoding;

                    if (!string.IsNullOrEmpty(attributes.ContentLanguage))
                        targetFile.Properties.ContentLanguage = attributes.ContentLanguage;

                    if (!string.IsNullOrEmpty(attributes.CacheControl))
                        targetFile.Properties.CacheControl = attributes.CacheControl;

                    // A "$FILENAME" placeholder is replaced with the target name, e.g.
                    // "attachment; filename=$FILENAME" becomes "attachment; filename=report.pdf".
                    if (!string.IsNullOrEmpty(attributes.ContentDisposition))
                        targetFile.Properties.ContentDisposition = 
                            attributes.ContentDisposition.Replace("$FILENAME", targetFile.Name);
                }

                if (string.IsNullOrEmpty(targetFile.Properties.ContentType))
                    targetFile.Properties.ContentType = ContentTypeManager.GetContentType(fi.Name);

                if (string.IsNullOrEmpty(targetFile.Properties.CacheControl))
                    targetFile.Properties.CacheControl = CacheControlManager.GetCacheControl(fi.Name);
                
                try
                {
                    // Despite its name, this is the path that is uploaded: a fresh temporary file
                    // when compressing, otherwise the original file.
                    var overwrite = operation.compress ? Path.GetTempFileName() : fi.FullName;

                    // The temporary file is opened ReadWrite so the gzip output can be written
                    // into it and then read back for the upload.
                    var sourceStream = new FileStream(overwrite, FileMode.Open,
                        operation.compress ? FileAccess.ReadWrite : FileAccess.Read,
                        FileShare.Read | FileShare.Delete);

                    if (operation.compress)
                    {
                        targetFile.Properties.ContentEncoding = "gzip";

                        using (var fileStream = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))

                        using (var gzipStream = new GZipStream(sourceStream, CompressionMode.Compress, true))
                        {
                            await fileStream.CopyToAsync(gzipStream);
                            await gzipStream.FlushAsync();
                        }

                        sourceStream.Position = 0;

                        // The grand total is corrected by the size change, e.g. a 1000-byte file
                        // compressing to 300 bytes subtracts 700. Interlocked is used because
                        // other uploads update the same total.
                        Interlocked.Add(ref totalBytes, sourceStream.Length - fi.Length);
                    }

                    var resume = false;
                    
                    // Starts true unless an overwrite-all or resume-all choice is already in
                    // force, and is cleared before every retry that follows a resolved 409.
                    var exists = !(overwriteAll || resumeAll);

                    try
                    {
                        // Repeats the put until it succeeds, the item is skipped, or an exception
                        // escapes.
                        while (true)
                        {
                            try
                            {
                                await targetFile.PutAsync(overwrite, sourceStream.Length, exists, 
                                    resume || resumeAll, b => parallel.SetProgress(idx, b));

                                // With the Move behavior, the local source is deleted only after
                                // the put has succeeded.
                                if (operation.behavior.HasFlag(UploadBehavior.Move))
                                    ShellFileOperationHelper.DeleteFiles(operation.owner, 
                                        new[] { fi.FullName }, true, true);

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                                // Operation completed successfully

                                break;
                            }
                            catch (StorageException e)
                            {
                                Log.Exception(e);

                                // Only a 409 conflict is handled here; any other StorageException
                                // is rethrown to the outer catch.
                                if (e.RequestInformation.HttpStatusCode == 409)
                                {
                                    var skip = false;

                                    if (!skipAll)
                                    {
                                        // Locking on the context lets only one upload prompt at a
                                        // time. The callback rechecks the shared flags because
                                        // another upload may have set them while this one waited.
                                        lock (operation.context)
                                        {
                                            operation.context.Send(_ =>
                                            {
                                                if (operation.token.IsCancellationRequested || resumeAll || skipAll ||
                                                    overwriteAll)
                                                    return;

                                                var overwriteItem = false;

                                                var dr = TaskDialogHelper.RequestOverwriteCloudFile(
                                                    operation.dialog.Handle, relativeName, true, out var rememberAction);

                                                // Cancel stops the whole operation, Ignore skips, No
                                                // resumes and OK overwrites; any other result sets
                                                // none of the three.
                                                switch (dr)
                                                {
                                                    case DialogResult.Cancel:

                                                        operation.token.Cancel();
                                                        break;

                                                    case DialogResult.Ignore:

                                                        skip = true;
                                                        break;
                                                    case DialogResult.No:
                                                        resume = true;
                                                        break;
                                                    case DialogResult.OK:
                                                        overwriteItem = true;
                                                        break;
                                                }

                                                // Remembering copies all three flags at once, so
                                                // remembering Ignore sets skipAll and also clears
                                                // overwriteAll and resumeAll.
                                                if (rememberAction)
                                                {
                                                    skipAll = skip;
                                                    overwriteAll = overwriteItem;
                                                    resumeAll = resume;
                                                }

                                            }, null);
                                        }

                                        operation.token.Token.ThrowIfCancellationRequested();
                                    }
                                        
                                    // A skipped item still counts as done and reports its full
                                    // length, so overall progress can reach 100%. The early return
                                    // avoids counting it a second time at the end of the method.
                                    if (skip || skipAll)
                                    {
                                        Interlocked.Increment(ref itemsSoFar);

                                        if (parallel.SetProgress(idx, fi.Length))
                                            operation.token.Cancel();

                                        return;
                                    }

                                    exists = false;
                                    continue;
                                }
                                throw;
                            }
                        }
                    }
                    finally
                    {
                        // Runs on every exit, including a skip and a failure, so the stream is
                        // closed and any temporary gzip file is removed.
                        sourceStream.Close();

                        if (operation.compress)
                            FileHelper.Delete(overwrite);
                    }
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);

                    // A cancellation ends this item quietly, without counting it or reporting its
                    // bytes.
                    if (ExceptionHelper.IsCanceled(exc))
                        return;

                    // With several items, the user chooses whether to go on. Yes lets this item
                    // fall through to be counted as processed; otherwise the whole operation is
                    // cancelled. A single item rethrows the error.
                    if (operation.items.Length > 1)
                    {
                        lock (operation.context)
                        {
                            operation.context.Send(e => {

                                if (operation.token.IsCancellationRequested)
                                {
                                    return;
                                }

                                // The dialog shows the halted mode and pauses its timer while the
                                // message box is open, then returns to Run.
                                operation.dialog.Mode = OperationMode.ErrorsHalted;
                                operation.dialog.SuspendTimer();

                                var result = TaskDialogMessageBox.Show(operation.dialog.Handle,
                                    string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc), 
                                        relativeName), Resources.CloudXplorer, MessageBoxButtons.YesNo,
                                    MessageBoxIcon.Error);

                                if (result != DialogResult.Yes)
                                    operation.token.Cancel();

                                operation.dialog.ResumeTimer();
                                operation.dialog.Mode = OperationMode.Run;

                            }, null);

                            operation.token.Token.ThrowIfCancellationRequested();
                        }
                    }
                    else
                        throw;
                }

                // Reached after a successful put or after the user chose to continue past an
                // error; both count the item and mark its full size as done.
                Interlocked.Increment(ref itemsSoFar);

                parallel.SetProgress(idx, fi.Length);
            }
        }

        /// <summary>
        /// Holds the inputs of one download request; DownloadAsync builds a DownloadWork from them
        /// and runs it.
        /// </summary>
        private sealed class DownloadOperation
        {
            public DownloadBehavior behavior;
            public HandleRef handleRef;
            public ICloudItem[] items;
            public CancellationTokenSource token;
            public SynchronizationContext context;
            public OperationsProgressDialog dialog;
            public ICloudItem source;
            public string target;
            public StorageManager manager;

            /// <summary>
            /// Downloads all items.
            /// </summary>
            internal async Task DownloadAsync()
            {
                // Starting overwriteAll from the Overwrite behavior means no overwrite prompt is
                // needed when the caller asked for it up front.
                var work = new DownloadWork
                {
                    operation = this,
                    skipAll = false,
                    overwriteAll = behavior.HasFlag(DownloadBehavior.Overwrite)
                };

                // While listing, the callback adds each discovered count and size to the dialog
                // totals and lets the dialog cancel the discovery.
                work.workItems = await manager.DiscoverAsync(handleRef, 
                    items, ListBehavior.SkipPlaceholders, token.Token, 
                    (inc, incSize) => context.Send(_ => {

                        dialog.TotalCount += inc;
                        dialog.TotalSize += incSize;

                        if (dialog.IsCancelled)
                            token.Cancel();

                    }, null));

                token.Token.ThrowIfCancellationRequested();

                work.itemsSoFar = 0;

                // Items with no Size count as zero, so they add nothing to the byte total used for
                // the percentage.
                work.totalBytes = work.workItems.Sum(x => x.Size.GetValueOrDefault());

                context.Send(_ => {

                    dialog.Mode = OperationMode.Run;
                    dialog.ShowsTimeRemaining = true;
                    dialog.TotalValue = 100;

                }, null);

                // One progress slot is created per work item, and ReportProgress receives the
                // combined completed bytes.
                work.parallel = new ParallelState(work.workItems.Count, work.ReportProgress);

                await ParallelHelper.ForEachAsync(Enumerable.Range(0, work.workItems.Count), 
                    TaskHelper.DownloadDop, work.DownloadItemAsync, token.Token);
            }
        }

        private sealed partial class DownloadWork
        {
            /// <summary>
            /// Shared by all concurrent item downloads. itemsSoFar is read with Interlocked, and
            /// the overwrite and skip flags carry remembered user choices across items.
            /// </summary>
            public long totalBytes;
            public long itemsSoFar;
            public List<ICloudItem> workItems;
            public ParallelState parallel;
            public bool overwriteAll;
            public bool skipAll;
            public DownloadOperation operation;

            /// <summary>
            /// Converts combined completed bytes to a percentage, e.g. 512 of 2048 gives 25. It
            /// also updates the size and count shown, and returns whether cancellation has been
            /// requested so the caller can stop.
            /// </summary>
            internal bool ReportProgress(long completed)
            {
                operation.context.Send(_ => {

                    if (totalBytes > 0)
                        operation.dialog.Value = (ulong) 
                            (completed * 100) / (ulong) totalBytes;
                    
                    operation.dialog.Size = (ulong) completed;
                    operation.dialog.Count = (ulong) Interlocked.Read(ref itemsSoFar);
                    
                    if (operation.dialog.IsCancelled)
                        operation.token.Cancel();

                }, null);

                return operation.token.IsCancellationRequested;
            }
        }
    }
}
