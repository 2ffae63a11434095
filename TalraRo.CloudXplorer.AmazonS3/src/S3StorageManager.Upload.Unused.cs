/*
 * Uploads local files and folders to an S3 target while a progress dialog is shown. The selected
 * paths are expanded into a sorted work list, and a per-item delegate processes each entry in
 * parallel. Progress, prompts and cancellation are passed to the UI thread through the
 * synchronization context. The delegates share the overwriteAll, skipAll, resumeAll and restartAll
 * flags, the itemsSoFar counter and the ParallelState byte tracker, so an "apply to all" answer
 * given for one file changes how later files are handled. Each object's properties come first from
 * the previous object, then default attributes, then name-based lookups, then the encryption
 * policy, before the optional gzip step and a single or multipart put.
 */
using System;
using System.Net;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Amazon.Runtime;
using Amazon.S3;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Common.Views;
using ContentTypeManager = TalraRo.CloudXplorer.Common.Infrastructure.ContentTypeManager;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public partial class S3StorageManager : IStorageManager
    {
        private async Task UploadAsync(string[] items, StorageBrowserItem target,
            OperationsProgressDialog dialog, SynchronizationContext context,
            CancellationTokenSource token, EventWaitHandle @event)
        {
            try
            {
                // overwriteAll starts from forceOverwrite, so a forced overwrite skips both the
                // existence check and the overwrite prompt.
                var overwriteAll = this.forceOverwrite;
                // Every parallel delegate captures these flags, and the UI callbacks change them,
                // so once set they affect the items that follow.
                bool resumeAll = false, skipAll = false, restartAll = false;

                // Trailing separators are trimmed first so a folder path such as C:\data\photos\
                // yields C:\data rather than C:\data\photos. items[0] requires at least one
                // selected path.
                var parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                // DiscoverFiles reports running totals while it scans. The callback shows them on
                // the UI thread and returns whether cancellation has been requested.
                var workItems = DiscoverFiles(items, (totalCount, totalSize) =>
                {
                    context.Send(_ =>
                    {
                        dialog.TotalCount = totalCount;
                        dialog.TotalSize = totalSize;

                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        }
                    }, null);
                    return token.IsCancellationRequested;
                });

                // A cancel during discovery ends the run here, before any object is written.
                token.Token.ThrowIfCancellationRequested();

                // An ordinal sort on full names puts each directory ahead of the paths beneath it,
                // because a parent path is a prefix of its children's paths.
                workItems.Sort((a, b) => string.Compare(a.FullName, b.FullName, StringComparison.Ordinal));

                long itemsSoFar = 0;
                // Only FileInfo entries add bytes, so directories contribute nothing to
                // totalBytes.
                var totalBytes = workItems.OfType<FileInfo>().Sum(f => f.Length);

                // Switches the dialog to upload mode on a 0..100 percentage scale. File count and
                // byte totals are taken from the sorted list.
                context.Send(_ =>
                {
                    dialog.Mode = OperationMode.Upload;
                    dialog.ShowsTimeRemaining = true;
                    dialog.TotalValue = 100;
                    dialog.TotalCount = (ulong)workItems.OfType<FileInfo>().Count();
                    dialog.TotalSize = (ulong)totalBytes;
                }, null);

                // ParallelState keeps byte progress for workItems.Count slots and calls this
                // callback with the aggregated byte count. Returning true asks for a stop.
                var parallel = new ParallelState(workItems.Count, bytesSent =>
                {
                    context.Send(_ =>
                    {
                        if (totalBytes > 0)
                        {
                            // The percentage uses integer arithmetic: 3,000,000 bytes sent of
                            // 12,000,000 gives 300,000,000 / 12,000,000 = 25. The totalBytes > 0
                            // guard avoids dividing by zero when only empty files or folders are
                            // uploaded.
                            dialog.Value = (ulong)(bytesSent * 100L) / (ulong)totalBytes;
                        }
                        dialog.Size = (ulong)bytesSent;
                        // CompareExchange with equal values performs an atomic read of itemsSoFar,
                        // which other delegates increment concurrently.
                        dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        }
                    }, null);
                    return token.IsCancellationRequested;
                });

                // Processes one work item by index. ParallelHelper calls it concurrently, so
                // anything outside its own locals is shared with other items.
                var uploadItem = new Func<int, Task>(async idx =>
                {
                    var fi = workItems[idx];

                    token.Token.ThrowIfCancellationRequested();

                    // The path relative to parentDirectory is converted into an object key by
                    // AdjustObjectName.
                    var relativeName = FileHelper.GetRelativePath(fi, parentDirectory);
                    var targetKey = FileHelper.AdjustObjectName(relativeName);

                    // Directories become folder objects and return early, without incrementing
                    // itemsSoFar or reporting byte progress.
                    if (fi.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        var newFolder = ObjectHelper.GetTargetFolder(target, targetKey);
                        await newFolder.CreateAsync();
                        NotificationManager.ChangeNotify(NotificationEvent.FolderCreated, new FolderItem(newFolder));
                        return;
                    }

                    var targetObj = ObjectHelper.GetTargetObject(target, targetKey);
                    context.Send(_ =>
                    {
                        dialog.ItemPath = fi.FullName;
                        // TargetPath shows the target's name followed by the object's path
                        // relative to the target.
                        dialog.TargetPath = string.Format("{0}:{1}", target.Name, this.GetRelativePath(new ObjectItem(targetObj), target));

                        if (totalBytes > 0)
                        {
                            dialog.Value = (ulong)(parallel.TotalBytes * 100L) / (ulong)totalBytes;
                        }
                        dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        }
                    }, null);
                    token.Token.ThrowIfCancellationRequested();

                    try
                    {
                        bool exists;

                        // The existence check costs one request per file. It is skipped once
                        // overwrite or resume has been chosen for all items.
                        if (!overwriteAll && !resumeAll)
                        {
                            exists = await targetObj.ExistsAsync();
                        }
                        else
                        {
                            exists = false;
                        }

                        if (exists)
                        {
                            var skip = false;

                            if (!skipAll)
                            {
                                // Locking the context lets only one delegate show the overwrite
                                // prompt at a time. The flag check inside the callback drops
                                // prompts that an earlier apply-to-all answer made unnecessary.
                                lock (context)
                                {
                                    context.Send(_ =>
                                    {
                                        if (token.IsCancellationRequested | overwriteAll | skipAll | resumeAll)
                                        {
                                            return;
                                        }

                                        bool applyToAll;
                                        // Any result other than Cancel or Ignore leaves skip
                                        // false, which means the object is overwritten.
                                        switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle, relativeName, out applyToAll))
                                        {
                                            case DialogResult.Cancel:
                                                token.Cancel();
                                                break;
                                            case DialogResult.Ignore:
                                                skip = true;
                                                break;
                                        }

                                        // With applyToAll, Ignore sets skipAll and any other
                                        // answer sets overwriteAll. Without applyToAll, both flags
                                        // end up false.
                                        skipAll = skip & applyToAll;
                                        overwriteAll = !skip & applyToAll;
                                    }, null);
                                }
                                token.Token.ThrowIfCancellationRequested();
                            }

                            // A skipped file still counts as done and reports its full length, so
                            // the totals can still reach 100 percent.
                            if (skip | skipAll)
                            {
                                Interlocked.Increment(ref itemsSoFar);

                                if (parallel.SetProgress(idx, ((FileInfo)fi).Length))
                                {
                                    token.Cancel();
                                }
                                return;
                            }
                        }

                        // When overwrite is forced and the manager's state is an existing object,
                        // its storage class, encryption and content headers are copied to the new
                        // object before defaults are applied.
                        if (forceOverwrite && this.state is ObjectItem)
                        {
                            var prevObj = ((ObjectItem)state).Object;

                            targetObj.Properties.StorageClass = prevObj.Properties.StorageClass;
                            targetObj.Properties.Encryption = prevObj.Properties.Encryption;

                            targetObj.Properties.CacheControl = prevObj.Properties.CacheControl;
                            targetObj.Properties.ContentDisposition = prevObj.Properties.ContentDisposition;
                            targetObj.Properties.ContentEncoding = prevObj.Properties.ContentEncoding;
                            targetObj.Properties.ContentLanguage = prevObj.Properties.ContentLanguage;
                            targetObj.Properties.ContentType = prevObj.Properties.ContentType;
                        }

                        // Default attributes found for the target location replace the copied
                        // values only where the default is non-empty.
                        var defaultAttribute = IoC.Resolve<DefaultAttributesManager>().GetRecursive(new ObjectItem(targetObj));

                        if (defaultAttribute != null)
                        {
                            if (!string.IsNullOrEmpty(defaultAttribute.ContentType))
                            {
                                targetObj.Properties.ContentType = defaultAttribute.ContentType;
                            }
                            if (!string.IsNullOrEmpty(defaultAttribute.ContentEncoding))
                            {
                                targetObj.Properties.ContentEncoding = defaultAttribute.ContentEncoding;
                            }
                            if (!string.IsNullOrEmpty(defaultAttribute.ContentLanguage))
                            {
                                targetObj.Properties.ContentLanguage = defaultAttribute.ContentLanguage;
                            }
                            if (!string.IsNullOrEmpty(defaultAttribute.CacheControl))
                            {
                                targetObj.Properties.CacheControl = defaultAttribute.CacheControl;
                            }
                            if (!string.IsNullOrEmpty(defaultAttribute.ContentDisposition))
                            {
                                // $FILENAME is replaced with the object name, so attachment;
                                // filename=$FILENAME becomes attachment; filename=report.pdf for
                                // an object named report.pdf.
                                targetObj.Properties.ContentDisposition = defaultAttribute.ContentDisposition.Replace("$FILENAME", targetObj.Name);
                            }
                        }

                        // Content type and cache control fall back to lookups on the file name
                        // only when they are still empty after the copy and the defaults.
                        if (string.IsNullOrEmpty(targetObj.Properties.ContentType))
                        {
                            targetObj.Properties.ContentType = ContentTypeManager.GetContentType(fi.Name);
                        }

                        if (string.IsNullOrEmpty(targetObj.Properties.CacheControl))
                        {
                            targetObj.Properties.CacheControl = TalraRo.CloudXplorer.Common.Infrastructure.CacheControlManager.GetCacheControl(fi.Name);
                        }

                        // The encryption policy replaces any copied encryption method. A key id is
                        // set only for KMS.
                        if (this.encryptionPolicy != null)
                        {
                            targetObj.Properties.Encryption = this.encryptionPolicy.Method;
                            if (this.encryptionPolicy.Method == S3EncryptionMethod.KMS)
                            {
                                targetObj.Properties.EncryptionKeyId = this.encryptionPolicy.KeyArn;
                            }
                        }

                        // When compressing, a temp file receives the gzip output and becomes the
                        // upload source; otherwise the original file is read directly. The sharing
                        // mode lets PutLargeAsync open its own read streams on the same file while
                        // this one is open.
                        var source = compress ? Path.GetTempFileName() : fi.FullName;
                        using (var stream = new FileStream(source, FileMode.Open, compress ? FileAccess.ReadWrite : FileAccess.Read, FileShare.Read | FileShare.Delete))
                        {
                            if (compress)
                            {
                                // gzip replaces any content encoding that was copied or defaulted.
                                targetObj.Properties.ContentEncoding = "gzip";

                                // leaveOpen keeps the temp stream usable after the GZipStream is
                                // disposed, and disposing it writes the end of the gzip data.
                                using (var fs = new FileStream(fi.FullName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                                using (var gz = new GZipStream(stream, CompressionMode.Compress, leaveOpen: true))
                                {
                                    await fs.CopyToAsync(gz);
                                    await gz.FlushAsync();
                                }

                                // Rewinds so the put reads the compressed data from the start.
                                // totalBytes is then shifted by the size difference: a
                                // 10,000,000-byte file compressed to 2,000,000 bytes lowers it by
                                // 8,000,000.
                                stream.Position = 0;

                                // For progress reporting use the compressed length
                                Interlocked.Add(ref totalBytes, stream.Length - ((FileInfo)fi).Length);
                            }

                            // Length comes from the stream, so with compression it is the gzip
                            // size, not the file size.
                            targetObj.Properties.Length = stream.Length;

                            try
                            {
                                var resume = false;
                                // Loops until a put succeeds. A Conflict carrying an unfinished
                                // multipart upload prompts the user and loops again; every other
                                // exception leaves the loop.
                                for (var restart = false;;)
                                {
                                    try
                                    {
                                        // Streams over 5 MiB (5,242,880 bytes) use multipart
                                        // upload, given a factory that opens a fresh read stream
                                        // on the source. Smaller streams are sent in a single put
                                        // from the stream already open.
                                        if (stream.Length > 5L * 1024L * 1024L)
                                        {
                                            // On a first attempt with no global choice,
                                            // resumeUpload is true and the resume argument is
                                            // false. After Retry, restart makes both false. After
                                            // OK, resume makes the first false and the second
                                            // true.
                                            var resumeUpload = !(restartAll | resumeAll | restart) && !resume;
                                            await targetObj.PutLargeAsync(() => new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), stm => stm.Close(), resumeUpload, resume | resumeAll, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));
                                        }
                                        else
                                        {
                                            await targetObj.PutAsync(stream, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));
                                        }

                                        // With MoveItems, the local file is deleted only after the
                                        // upload has completed without an exception.
                                        if (behavior.HasFlag(UploadBehavior.MoveItems))
                                        {
                                            ShellFileOperationHelper.DeleteFiles(owner, new[] {fi.FullName}, forceFileSystem: true, onlyErrorDialogs: true);
                                        }

                                        NotificationManager.ChangeNotify(NotificationEvent.ItemInserted, new ObjectItem(targetObj));

                                        break;
                                    }
                                    catch (AmazonS3Exception exc)
                                    {
                                        Log.Exception(exc);

                                        // Only a Conflict that carries the pending upload in
                                        // exc.Data is handled here; anything else goes to the
                                        // outer catch.
                                        if (exc.StatusCode != HttpStatusCode.Conflict) throw;

                                        var upload = exc.Data["upload"] as S3MultipartUpload;

                                        if (upload == null) throw;

                                        bool applyToAll = false;
                                        lock (context)
                                        {
                                            context.Send(_ =>
                                            {
                                                // When resume or restart has already been chosen for
                                                // all, or the run is cancelled, no prompt is shown
                                                // and resume and restart keep their current values.
                                                if (token.IsCancellationRequested | resumeAll | restartAll)
                                                {
                                                    return;
                                                }

                                                switch (TaskDialogHelper.RequestResumeMultipartUpload(dialog.Handle, relativeName, upload, out applyToAll))
                                                {
                                                    case DialogResult.Cancel:
                                                        token.Cancel();
                                                        break;
                                                    case DialogResult.OK:
                                                        resume = true;
                                                        break;
                                                    case DialogResult.Retry:
                                                        restart = true;
                                                        break;
                                                }
                                            }, null);
                                        }
                                        token.Token.ThrowIfCancellationRequested();

                                        // The global flags are recomputed from this answer;
                                        // without applyToAll both become false.
                                        resumeAll = resume & applyToAll;
                                        restartAll = restart & applyToAll;
                                    }
                                }
                            }
                            finally
                            {
                                // The stream is closed before the temp file is deleted, whether
                                // the upload succeeded or threw.
                                stream.Close();

                                if (compress)
                                {
                                    FileHelper.Delete(source);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        Log.Exception(exc);

                        // A cancellation cancels the whole run instead of being reported as a
                        // per-item error.
                        if (ExceptionHelper.IsCanceled(exc))
                        {
                            token.Cancel();
                            token.Token.ThrowIfCancellationRequested();
                        }

                        // This counts the original selection, not the discovered files. With
                        // several selected paths the error is shown for this item and the run goes
                        // on; with a single path it is rethrown to the caller.
                        if (items.Length > 1)
                        {
                            lock (context)
                            {
                                context.Send(_ =>
                                {
                                    TaskDialogHelper.ShowItemException(dialog.Handle, relativeName, exc);
                                }, null);
                                token.Token.ThrowIfCancellationRequested();
                            }
                        }
                        else throw;
                    }

                    // Reached after a success and after a shown error, so failed files also count
                    // as processed and report their full length.
                    Interlocked.Increment(ref itemsSoFar);
                    parallel.SetProgress(idx, ((FileInfo)fi).Length);
                });

                // Runs uploadItem over every index with TaskHelper.UploadDop as the degree of
                // parallelism, stopping when the token is cancelled.
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop, uploadItem, token.Token);
            }
            finally
            {
                // @event may be null when no caller waits on the upload.
                if (@event != null)
                {
                    @event.Set();
                }
            }
        }
    }
}
