/*
 * Uploads local content to an Azure file share in two ways: items dragged in as a COM data object,
 * whose file contents are pulled one index at a time into temp files, and on-disk paths, which are
 * discovered, recreated as folders and then uploaded as files in parallel. Both paths drive a
 * shared OperationsProgressDialog through SynchronizationContext.Send, so dialog updates and
 * prompts run on the UI thread while transfers run on worker tasks. Counters shared by parallel
 * tasks are read and changed with Interlocked during the parallel phase, and the overwrite, resume
 * and skip "all" flags are only set inside a UI callback taken under a lock on the context. Any
 * callback that sees the dialog cancelled cancels the shared token, and each stage then throws on
 * it.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureFiles
{
    public partial class StorageManager : IStorageManager
    {
        private sealed partial class DataObjectUpload
        {
            /// <summary>
            /// Refreshes the dialog's current path and item count, and turns a dialog cancel into a
            /// token cancel so running uploads stop at their next check.
            /// </summary>
            internal void ShowFolderProgress(FileDescriptor item)
            {
                operation.dialog.ItemPath = item.FileName;
                operation.dialog.Count = (ulong)itemsSoFar;
                if (operation.dialog.IsCancelled)
                    operation.token.Cancel();
            }

            /// <summary>
            /// Uploads one dragged entry selected by its index in operation.items. The same index
            /// is used as the FileContents lindex and as the ParallelState slot, so all three must
            /// stay aligned.
            /// </summary>
            internal async Task UploadItemAsync(int idx)
            {
                var item = operation.items[idx];

                // Folder descriptors have no contents to fetch and return without adding to the
                // count or progress.
                if (item.FileAttributes.HasFlag(FileAttributes.Directory))
                    return;

                var targetFile = FileHelper.GetTargetFile(operation.target, FileHelper.AdjustFileName(item.FileName));

                // Send blocks until the UI thread has run the callback, so the cancellation check
                // just after it sees any cancel made here.
                operation.context.Send(_ =>
                {
                    operation.dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(operation.source, item.FileName);
                    operation.dialog.TargetPath = string.Format("{0}:{1}", operation.target.Name, operation.manager.GetRelativePath(new FileItem(targetFile), operation.target));

                    // CompareExchange with equal values is an atomic read of a total that other
                    // tasks may adjust.
                    long ss = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                    if (ss > 0)
                    {
                        operation.dialog.TotalSize = (ulong)ss;
                        // Percent done over all items: with ss = 1,000,000 and 250,000 bytes sent,
                        // Value is 25.
                        operation.dialog.Value = (ulong)(parallel.TotalBytes * 100) / (ulong)ss;
                    }
                    operation.dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                    if (operation.dialog.IsCancelled)
                        operation.token.Cancel();
                }, null);

                // Stops before any network or COM work when this or another task has cancelled.
                operation.token.Token.ThrowIfCancellationRequested();

                try
                {
                    // Default attributes fill the properties first, and "$FILENAME" in the
                    // disposition becomes the target name; content type and cache control then
                    // fall back to lookups by file name only if still empty.
                    var defaultAttrs = IoC.Resolve<DefaultAttributesManager>().GetRecursive(new FileItem(targetFile));
                    if (defaultAttrs != null)
                    {
                        if (!string.IsNullOrEmpty(defaultAttrs.ContentType))
                            targetFile.Properties.ContentType = defaultAttrs.ContentType;
                        if (!string.IsNullOrEmpty(defaultAttrs.ContentEncoding))
                            targetFile.Properties.ContentEncoding = defaultAttrs.ContentEncoding;
                        if (!string.IsNullOrEmpty(defaultAttrs.ContentLanguage))
                            targetFile.Properties.ContentLanguage = defaultAttrs.ContentLanguage;
                        if (!string.IsNullOrEmpty(defaultAttrs.CacheControl))
                            targetFile.Properties.CacheControl = defaultAttrs.CacheControl;
                        if (!string.IsNullOrEmpty(defaultAttrs.ContentDisposition))
                            targetFile.Properties.ContentDisposition = defaultAttrs.ContentDisposition.Replace("$FILENAME", targetFile.Name);
                    }

                    if (string.IsNullOrEmpty(targetFile.Properties.ContentType))
                        targetFile.Properties.ContentType = ContentTypeManager.GetContentType(targetFile.Name);

                    if (string.IsNullOrEmpty(targetFile.Properties.CacheControl))
                        targetFile.Properties.CacheControl = CacheControlManager.GetCacheControl(targetFile.Name);

                    // Asks the data object for the contents of entry idx, taking either a global
                    // memory block or a stream.
                    FORMATETC format = new FORMATETC()
                    {
                        cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                        dwAspect = DVASPECT.DVASPECT_CONTENT,
                        lindex = idx,
                        tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                    };

                    STGMEDIUM medium;

                    operation.comDataObj.GetData(ref format, out medium);

                    try
                    {

                        // DragDropHelper.GetStream is only given a medium in one of the two
                        // formats requested.
                        if (!medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL) && !medium.tymed.HasFlag(TYMED.TYMED_ISTREAM))
                            throw new ApplicationException("Unknown storage medium.");

                        // The contents are copied to a temp file first so PutAsync gets a known
                        // length and a path to read from; the finally block closes and deletes it.
                        var fs = new FileStream(Path.GetTempFileName(), FileMode.Open, System.IO.FileAccess.ReadWrite, FileShare.Read);
                        IStream stream = DragDropHelper.GetStream(medium);

                        try
                        {
                            byte[] buffer = new byte[65536];
                            // Unmanaged int that IStream.Read fills with the number of bytes read,
                            // freed right after the loop.
                            IntPtr ptr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                            try
                            {
                                int bytesRead;
                                do
                                {
                                    // The loop goes on while a full 64 KB buffer came back; a
                                    // shorter read, or zero, is taken as the end of the stream.
                                    stream.Read(buffer, buffer.Length, ptr);
                                    bytesRead = Marshal.ReadInt32(ptr);

                                    if (bytesRead > 0)
                                        await fs.WriteAsync(buffer, 0, bytesRead);
                                } while (bytesRead >= buffer.Length);
                            }
                            finally { Marshal.FreeCoTaskMem(ptr); }

                            await fs.FlushAsync();
                            fs.Position = 0;

                            // The descriptor's size can differ from the bytes received; the
                            // difference corrects the overall total, e.g. a size of 1000 with 1200
                            // bytes read adds 200.
                            if (item.Size != fs.Length)
                                Interlocked.Add(ref totalBytes, fs.Length - item.Size);

                            bool resume = false;
                            // Existence is checked only while the user has not chosen overwrite or
                            // resume for all items.
                            bool checkExists = !overwriteAll && !resumeAll;

                            // Retried only after a 409 conflict that the user answered with
                            // overwrite or resume; success, skip and other errors leave the loop.
                            while (true)
                            {
                                try
                                {
                                    // Progress is reported per index, so parallel uploads each
                                    // update their own slot in ParallelState.
                                    await targetFile.PutAsync(fs.Name, fs.Length, checkExists, resume | resumeAll, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                                    Interlocked.Increment(ref itemsSoFar);
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));
                                    return;
                                }
                                catch (StorageException ex)
                                {
                                    Log.Exception(ex);
                                    // HTTP 409 is treated as "target already exists" and leads to
                                    // the overwrite prompt; any other storage error is rethrown to
                                    // the outer handler.
                                    if (ex.RequestInformation.HttpStatusCode == 409) // Conflict
                                    {
                                        bool skip = false;
                                        if (!skipAll)
                                        {
                                            bool overwrite = false;
                                            // Locking the context lets only one task show the
                                            // conflict prompt at a time.
                                            lock (operation.context)
                                            {
                                                operation.context.Send(_ =>
                                                {
                                                    // Another task may have cancelled or set an "all"
                                                    // choice while this one waited on the lock, so no
                                                    // prompt is shown then.
                                                    if (operation.token.IsCancellationRequested || overwriteAll || skipAll || resumeAll)
                                                        return;

                                                    bool applyToAll = false;
                                                    // Cancel stops the whole operation, Ignore skips
                                                    // this file, No resumes the partial upload and OK
                                                    // overwrites.
                                                    switch (TaskDialogHelper.RequestOverwriteCloudFile(operation.dialog.Handle, item.FileName, true, out applyToAll))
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
                                                            overwrite = true;
                                                            break;
                                                    }

                                                    // With "apply to all", the choice sets all three
                                                    // flags, so exactly one mode stays in force for the
                                                    // remaining conflicts.
                                                    if (applyToAll)
                                                    {
                                                        skipAll = skip;
                                                        overwriteAll = overwrite;
                                                        resumeAll = resume;
                                                    }
                                                }, null);
                                            }

                                            operation.token.Token.ThrowIfCancellationRequested();
                                        }

                                        // A skipped file still counts as done and fills its
                                        // progress slot with its full size, so the percentage can
                                        // reach 100.
                                        if (skip || skipAll)
                                        {
                                            Interlocked.Increment(ref itemsSoFar);
                                            if (parallel.SetProgress(idx, item.Size))
                                                operation.token.Cancel();

                                            return;
                                        }

                                        // Retries without the existence check, so the next
                                        // PutAsync overwrites or resumes instead of failing with
                                        // 409 again.
                                        checkExists = false;
                                        continue;
                                    }
                                    else
                                        throw;
                                }
                            }
                        }
                        finally
                        {
                            // The COM stream and the temp file are released even when an upload
                            // fails or is cancelled.
                            if (stream != null)
                                Marshal.ReleaseComObject(stream);

                            fs.Close();
                            FileHelper.Delete(fs.Name);
                        }
                    }
                    finally
                    {
                        // Frees the storage medium returned by GetData, even when copying or
                        // uploading throws.
                        DragDropHelper.ReleaseStgMedium(ref medium);
                    }

                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    // Cancellation is passed up as an OperationCanceledException so the parallel
                    // loop stops, rather than being treated as a per-item failure.
                    if (ExceptionHelper.IsCanceled(ex))
                    {
                        // Bubble
                        operation.token.Cancel();
                        operation.token.Token.ThrowIfCancellationRequested();
                    }

                    // With several items, the user chooses whether to go on after an error; a
                    // single item just rethrows.
                    if (operation.items.Length > 1)
                    {
                        lock (operation.context)
                        {
                            operation.context.Send(_ =>
                            {
                                if (operation.token.IsCancellationRequested)
                                    return;

                                operation.dialog.Mode = OperationMode.ErrorsHalted;
                                operation.dialog.SuspendTimer();
                                if (TaskDialogMessageBox.Show(operation.dialog.Handle, string.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(ex), targetFile.Path), Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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

                // Reached only after an error the user chose to continue past; the failed item is
                // counted as done so the totals still add up.
                Interlocked.Increment(ref itemsSoFar);

                parallel.SetProgress(idx, item.Size);
            }
        }

        /// <summary>
        /// Uploads files and folders given as local paths, using a FileUploadState shared by the
        /// worker tasks.
        /// </summary>
        private sealed class FileUploadOperation
        {
            /// <summary>
            /// Becomes the starting value of overwriteAll, so no overwrite prompt is shown when
            /// set.
            /// </summary>
            internal bool forceOverwrite;
            internal string[] items;
            internal SynchronizationContext context;
            internal OperationsProgressDialog dialog;
            internal CancellationTokenSource token;
            internal ICloudItem target;
            internal object state;
            internal bool compress;
            internal UploadBehavior behavior;
            internal HandleRef owner;
            /// <summary>
            /// Set when RunAsync ends in any way, so a caller waiting on it is released even after
            /// an error or cancellation.
            /// </summary>
            internal ManualResetEvent @event;
            internal StorageManager manager;

            internal async Task RunAsync()
            {
                try
                {
                    var upload = new FileUploadState();
                    upload.operation = this;
                    upload.skipAll = false;
                    upload.resumeAll = false;
                    upload.overwriteAll = forceOverwrite;
                    // Paths are made relative to the first item's parent: "C:\data\photos\" trims
                    // to "C:\data\photos", giving "C:\data", so uploads keep the "photos" folder.
                    upload.parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                    // The callback reports running totals while discovery goes on; returning true
                    // tells discovery to stop once cancelled.
                    upload.workItems = DiscoverFiles(items, (totalCount, totalSize) =>
                    {
                        context.Send(_ =>
                        {
                            dialog.TotalCount = totalCount;
                            dialog.TotalSize = totalSize;
                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        return token.IsCancellationRequested;
                    });

                    token.Token.ThrowIfCancellationRequested();

                    upload.itemsSoFar = 0;
                    // Only files add bytes; folders add to the count but not the size.
                    upload.totalBytes = upload.workItems.OfType<FileInfo>().Sum(x => x.Length);

                    // InitializeDialog runs while workItems still holds folders and files, so the
                    // total count covers both kinds.
                    context.Send(upload.InitializeDialog, null);

                    // Folders are created one at a time before any file upload, so each file's
                    // parent folder already exists.
                    foreach (var item in upload.workItems.OfType<DirectoryInfo>())
                    {
                        var relativeName = FileHelper.GetRelativePath(item, upload.parentDirectory);
                        var name = FileHelper.AdjustFileName(relativeName);

                        var folder = FileHelper.GetTargetFolder(target, name);
                        await folder.CreateAsync(false);

                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                        upload.itemsSoFar++;
                        context.Send(__ =>
                        {
                            dialog.Count = (ulong)upload.itemsSoFar;
                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();
                    }

                    Func<long, bool> abortCallback = upload.ReportProgress;

                    // From here workItems holds only files, so parallel indices map straight to
                    // files.
                    upload.workItems = upload.workItems.OfType<FileInfo>().Cast<FileSystemInfo>().ToList();

                    // ParallelState has one progress slot per file and calls ReportProgress with
                    // the bytes done so far.
                    upload.parallel = new ParallelState(upload.workItems.Count, abortCallback);

                    // Runs upload.UploadAsync for each file index with at most
                    // TaskHelper.UploadDop running at once, stopped by the shared token.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, upload.workItems.Count), TaskHelper.UploadDop, upload.UploadAsync, token.Token);
                }
                finally
                {
                    if (@event != null)
                        @event.Set();
                }
            }
        }

        private sealed partial class FileUploadState
        {
            /// <summary>
            /// Holds folders and files after discovery, then only files once the folders are
            /// created.
            /// </summary>
            internal System.Collections.Generic.List<FileSystemInfo> workItems;
            /// <summary>
            /// Sum of file sizes and the divisor for the percentage shown.
            /// </summary>
            internal long totalBytes;
            /// <summary>
            /// Items finished so far, folders included, read with Interlocked while files upload in
            /// parallel.
            /// </summary>
            internal long itemsSoFar;
            internal string parentDirectory;
            internal ParallelState parallel;
            /// <summary>
            /// Set on the UI thread from the conflict prompt or forceOverwrite; only one of the
            /// three "all" flags is set by a prompt.
            /// </summary>
            internal bool overwriteAll;
            internal bool resumeAll;
            internal bool skipAll;
            internal FileUploadOperation operation;

            internal void InitializeDialog(object state)
            {
                operation.dialog.Mode = OperationMode.Run;
                operation.dialog.ShowsTimeRemaining = true;
                // The dialog's progress value is a percentage, so its maximum is 100.
                operation.dialog.TotalValue = 100;
                operation.dialog.TotalCount = (ulong)workItems.Count;
                operation.dialog.TotalSize = (ulong)totalBytes;
            }

            /// <summary>
            /// Given the bytes done over all files, updates the percentage, size and count; with
            /// 2,000 of 8,000 bytes done the value is 25.
            /// </summary>
            internal bool ReportProgress(long completed)
            {
                operation.context.Send(_ =>
                {
                    if (totalBytes > 0)
                        operation.dialog.Value = (ulong)(completed * 100) / (ulong)totalBytes;

                    operation.dialog.Size = (ulong)completed;
                    operation.dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                    if (operation.dialog.IsCancelled)
                        operation.token.Cancel();
                }, null);

                // True asks ParallelState to stop the upload because the operation was cancelled.
                return operation.token.IsCancellationRequested;
            }
        }
    }
}
