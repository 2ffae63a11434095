/*
 * Uploads local files and folders into a blob storage target, processing the discovered items in
 * parallel while a progress dialog shows counts, bytes and prompts. UploadAsync first walks the
 * given paths, sorts what it finds and totals the file sizes. Each worker then creates a folder or
 * uploads one file: it picks block or page blob (asking about .vhd files), sets the blob headers,
 * handles an existing blob by skipping, overwriting, snapshotting or resuming, and optionally
 * gzips the content through a temp file. The workers share the "apply to all" flags, the item
 * counter and a ParallelState byte tracker. Dialog updates and prompts are marshalled through the
 * synchronization context, and the wait handle is set once the whole operation ends.
 */
namespace TalraRo.CloudXplorer.AzureBlobs
{
    using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
    using TalraRo.CloudXplorer.AzureBlobs.Properties;
    using TalraRo.CloudXplorer.AzureBlobs.UI;
    using TalraRo.CloudXplorer.AzureBlobs.Vhd;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Interop;
    using TalraRo.CloudXplorer.Common.Logging;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.UI;
    using Microsoft.WindowsAzure.Storage;
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.AzureBlobs.Helpers;

    public partial class StorageManager : IStorageManager
    {
        internal enum StorageOperationType
        {
            Copy,
            Move,
            Rename,
        }

        public async Task UploadAsync(bool forceOverwrite, string[] items, SynchronizationContext context, OperationsProgressDialog dialog, CancellationTokenSource token, ICloudItem target, UploadBehavior behavior, object state, bool compress, HandleRef owner, ManualResetEvent @event)
        {
            try
            {
                // These flags are shared by every parallel worker, so one "apply to all" answer
                // from the user also covers items that other workers handle later.
                var skipAll = false;
                var resumeAll = false;
                var overwriteAll = forceOverwrite;
                // This is set by the most recent overwrite prompt and read by whichever worker
                // puts its blob next, so a snapshot choice carries over to later overwrites.
                var snapshotOverwrite = false;

                // The trailing separator is trimmed first, so C:\data\photos\ yields C:\data
                // rather than C:\data\photos, and the uploaded folder keeps its own name in the
                // blob path.
                string parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                // The callback gets the running count and size found so far and returns true to
                // stop discovery once the dialog is cancelled.
                var workItems = DiscoverFiles(items, (totalCount, totalSize) =>
                {
                    // Send blocks until the UI thread has applied the update, so the cancel check
                    // below sees the dialog's current state.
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
                // A cancel during discovery ends the method here, before any blob is touched.
                token.Token.ThrowIfCancellationRequested();

                // The comparison is ordinal and ignores case. A folder's path is a prefix of its
                // children's paths, so the folder gets a lower index than the entries inside it.
                workItems.Sort((l, r) => string.Compare(l.FullName, r.FullName, StringComparison.OrdinalIgnoreCase));

                // Only files contribute bytes. The total can shrink later when compressed uploads
                // report their real size.
                long totalBytes = workItems.OfType<FileInfo>().Sum(f => f.Length);
                long itemsSoFar = 0;

                context.Send(_ =>
                {
                    dialog.Mode = OperationMode.GetFile;
                    dialog.ShowsTimeRemaining = true;
                    dialog.TotalValue = 100;
                    dialog.TotalCount = (ulong)workItems.OfType<FileInfo>().Count();     // only count valid files, not directories
                    dialog.TotalSize = (ulong)totalBytes;
                }, null);

                // The callback turns a completed byte count into a percentage, e.g. 250 of 1000
                // bytes gives 25. It returns true when the dialog was cancelled, which asks the
                // caller to stop.
                Func<long, bool> sizeUploaded = completed =>
                {
                    context.Send(_ =>
                    {
                        // This guard avoids a division by zero when every file is empty.
                        if (totalBytes > 0)
                        {
                            dialog.Value = (ulong)completed * 100 / (ulong)totalBytes;
                        }
                        dialog.Size = (ulong)completed;
                        // CompareExchange with 0 and 0 never changes the value; it is only an
                        // atomic read of the counter while workers increment it.
                        dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        } 
                    }, null);

                    return token.IsCancellationRequested;
                };

                // ParallelState keeps bytes per work-item index and feeds their sum to
                // sizeUploaded. Its SetProgress result is treated as a request to cancel.
                var parallel = new ParallelState(workItems.Count, sizeUploaded);

                // Each index is handled by its own async worker, with at most TaskHelper.UploadDop
                // running at once and all of them stopped by the shared token.
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop, async idx =>
                {
                    var fi = workItems[idx];
                    var relativeName = FileHelper.GetRelativePath(fi, parentDirectory);

                    var blobName = FileHelper.FileNameToBlobName(relativeName);
                    // A folder only creates its counterpart under the target and returns early, so
                    // it never reaches the item counter at the end. That matches the dialog's
                    // TotalCount, which counts files only.
                    if (fi.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        var folder = BlobHelper.GetTargetFolder(target, blobName);
                        await folder.CreateAsync();
                        NotificationManager.ChangeNotify(NotificationEvent.ItemAdded, new FolderItem(folder));
                        return;
                    }
                    else
                    {
                        // upload a file
                        var asPageBlob = behavior.HasFlag(UploadBehavior.ForcePageBlob);
                        // The blob type starts from the ForcePageBlob flag. A .vhd file may switch
                        // it to page blob below.
                        var targetBlob = BlobHelper.GetTargetBlob(target, blobName, asPageBlob ? BlobType.PageBlob : BlobType.BlockBlob);

                        var isVhd = false;
                        // The extension test ignores case, so .VHD and .Vhd are treated the same.
                        if (".vhd".Equals(Path.GetExtension(fi.FullName), StringComparison.OrdinalIgnoreCase))
                        {
                            if (asPageBlob == false)
                            {
                                var skip = false;
                                // The lock keeps parallel workers from raising prompts at the same
                                // moment. The token check inside skips the prompt once another
                                // worker has cancelled.
                                lock (context)
                                {
                                    context.Send(_ =>
                                    {
                                        if (token.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        var result = TaskDialogHelper.RequestUploadVhd(dialog.Handle, fi.FullName);
                                        // Cancel stops the whole operation, Ignore skips this
                                        // file, and Retry switches it to a page blob. Any other
                                        // result keeps the block blob upload.
                                        switch (result)
                                        {
                                            case DialogResult.Cancel:
                                                token.Cancel();
                                                break;

                                            case DialogResult.Ignore:
                                                skip = true;
                                                break;

                                            case DialogResult.Retry:
                                                asPageBlob = true;
                                                break;
                                        }
                                    }, null);
                                }

                                token.Token.ThrowIfCancellationRequested();

                                // A skipped file still counts as done, and its full length is
                                // reported, so the totals still reach 100 percent.
                                if (skip)
                                {
                                    Interlocked.Increment(ref itemsSoFar);
                                    if (parallel.SetProgress(idx, ((FileInfo)fi).Length))
                                    {
                                        token.Cancel();
                                    }
                                    return;
                                }

                                if (asPageBlob)
                                {
                                    // The target is rebuilt because the earlier reference was
                                    // created as a block blob.
                                    targetBlob = BlobHelper.GetTargetBlob(target, blobName, BlobType.PageBlob);
                                }
                            }

                            if (asPageBlob)
                            {
                                bool hasDynamicFooter;
                                // A null result means the file is not recognised as a VHD, so it
                                // goes up as an ordinary page blob with isVhd false. Otherwise a
                                // missing dynamic footer or an unsupported type shows an error and
                                // returns without counting the file.
                                var isValidVhd = VhdHelper.IsSupported(fi.FullName, out hasDynamicFooter);
                                if (isValidVhd.HasValue)
                                {
                                    if (hasDynamicFooter == false)
                                    {
                                        lock (context)
                                        {
                                            context.Send(_ =>
                                            {
                                                TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.InvalidVhd, fi.FullName), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }, null);
                                        }
                                        return;
                                    }

                                    // isVhd routes the upload to PutVhdAsync instead of the
                                    // generic put.
                                    isVhd = true;
                                    if (isValidVhd.Value == false)
                                    {
                                        lock (context)
                                        {
                                            context.Send(_ =>
                                            {
                                                TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.InvalidVhdType, fi.FullName), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }, null);
                                        }
                                        return;
                                    }
                                }
                            }
                        }

                        // The dialog shows which file is being processed and the overall
                        // percentage from bytes already reported to ParallelState.
                        context.Send(_ =>
                        {
                            dialog.ItemPath = fi.FullName;
                            if (totalBytes > 0)
                            {
                                // don't update progress bar if we don't know how many bytes we need to process
                                dialog.Value = (ulong)parallel.TotalBytes * 100 / (ulong)totalBytes;
                            }
                            dialog.Count = (ulong)itemsSoFar;
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // default to the content type/cache control in the target folder but allow this to be overridden
                        if (forceOverwrite && state is BlobItem)
                        {
                            // The headers of the blob passed as state become the starting values.
                            // Default attributes and the lookups below can still replace each of
                            // them.
                            var blob = ((BlobItem)state).Blob;

                            targetBlob.Properties.CacheControl = blob.Properties.CacheControl;
                            targetBlob.Properties.ContentDisposition = blob.Properties.ContentDisposition;
                            targetBlob.Properties.ContentEncoding = blob.Properties.ContentEncoding;
                            targetBlob.Properties.ContentLanguage = blob.Properties.ContentLanguage;
                            targetBlob.Properties.ContentType = blob.Properties.ContentType;
                        }
                        // Each non-empty field in the attributes found for the new blob overrides
                        // the value set so far.
                        var defaultAttributesManager = IoC.Resolve<DefaultAttributesManager>();
                        var attributes = defaultAttributesManager.GetRecursive(new BlobItem(targetBlob));
                        if (attributes != null)
                        {
                            if (string.IsNullOrEmpty(attributes.ContentType) == false)
                            {
                                targetBlob.Properties.ContentType = attributes.ContentType;
                            }

                            if (string.IsNullOrEmpty(attributes.ContentEncoding) == false)
                            {
                                targetBlob.Properties.ContentEncoding = attributes.ContentEncoding;
                            }

                            if (string.IsNullOrEmpty(attributes.ContentLanguage) == false)
                            {
                                targetBlob.Properties.ContentLanguage = attributes.ContentLanguage;
                            }

                            if (string.IsNullOrEmpty(attributes.CacheControl) == false)
                            {
                                targetBlob.Properties.CacheControl = attributes.CacheControl;
                            }

                            if (string.IsNullOrEmpty(attributes.ContentDisposition) == false)
                            {
                                // $FILENAME is replaced by the blob's name, so "attachment;
                                // filename=$FILENAME" for a blob named report.pdf becomes
                                // "attachment; filename=report.pdf".
                                targetBlob.Properties.ContentDisposition = attributes.ContentDisposition.Replace("$FILENAME", targetBlob.Name);
                            }
                        }

                        // Content type and cache control fall back to lookups by file name only
                        // when nothing above set them.
                        if (string.IsNullOrEmpty(targetBlob.Properties.ContentType))
                        {
                            targetBlob.Properties.ContentType = ContentTypeManager.GetContentType(fi.Name);
                        }
                        if (string.IsNullOrEmpty(targetBlob.Properties.CacheControl))
                        {
                            targetBlob.Properties.CacheControl = CacheControlManager.GetCacheControl(fi.Name);
                        }

                        try
                        {
                            // resume applies only to this item, while resumeAll applies to every
                            // later item as well.
                            var resume = false;
                            // The existence check is skipped entirely under a blanket overwrite or
                            // resume. Under skipAll the check still runs, so only blobs that
                            // already exist are skipped.
                            if (overwriteAll == false && resumeAll == false)
                            {
                                if (await targetBlob.ExistsAsync())
                                {
                                    var skip = false;

                                    if (skipAll == false)
                                    {
                                        lock (context)
                                        {
                                            context.Send(_ =>
                                            {
                                                // This re-check is needed because another worker may
                                                // have answered with "apply to all" while this one
                                                // waited for the lock. In that case no second prompt
                                                // is shown.
                                                if (token.IsCancellationRequested ||
                                                    overwriteAll || skipAll ||
                                                    resumeAll)
                                                {
                                                    return;
                                                }

                                                var overwrite = true;
                                                // The out flag says whether the answer applies to
                                                // all remaining items.
                                                var response = TaskDialogHelper.RequestOverwriteBlob(dialog.Handle, relativeName, asPageBlob, out overwrite);
                                                switch (response)
                                                {
                                                    case DialogResult.Cancel:
                                                        token.Cancel();
                                                        break;

                                                    case DialogResult.Ignore:
                                                        skip = true;
                                                        // Ignore skips this blob and clears any pending
                                                        // snapshot request.
                                                        snapshotOverwrite = false;
                                                        break;

                                                    case DialogResult.Retry:
                                                        // Retry means the existing blob is snapshotted
                                                        // before it is overwritten.
                                                        snapshotOverwrite = true;
                                                        break;

                                                    case DialogResult.OK:
                                                        // nothing to do
                                                        snapshotOverwrite = false;
                                                        break;

                                                    case DialogResult.No:
                                                        // resume
                                                        resume = true;
                                                        // No means resume: page blob uploads continue from
                                                        // what is already stored instead of starting over.
                                                        break;
                                                }
                                                // With the all flag set, Ignore sets skipAll, OK or
                                                // Retry sets overwriteAll, and No sets both
                                                // overwriteAll and resumeAll. With the flag clear,
                                                // all three become false.
                                                skipAll = skip && overwrite;
                                                overwriteAll = !skip && overwrite;
                                                resumeAll = resume && overwrite;
                                            }, null);
                                        }

                                        token.Token.ThrowIfCancellationRequested();
                                    }

                                    // A skipped file is counted as done with its full length, just
                                    // like a skipped VHD.
                                    if (skip || skipAll)
                                    {
                                        Interlocked.Increment(ref itemsSoFar);
                                        if (parallel.SetProgress(idx, ((FileInfo)fi).Length))
                                        {
                                            token.Cancel();
                                        }
                                        return;
                                    }
                                }
                            }

                            // When compressing a non-page blob, the upload reads from a new temp
                            // file instead of the source. That temp file is opened read-write so
                            // the gzip output can be written into it.
                            string path = compress && asPageBlob == false ? Path.GetTempFileName() : fi.FullName;
                            var stream = new FileStream(path, FileMode.Open, compress && asPageBlob == false ? FileAccess.ReadWrite : FileAccess.Read, FileShare.Read | FileShare.Delete);
                            // The gzip encoding and the compressed content are only applied when
                            // the target is not a placeholder.
                            if (compress && asPageBlob == false && targetBlob.IsPlaceholder == false)
                            {
                                targetBlob.Properties.ContentEncoding = "gzip";
                                using (var source = new FileStream(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.Read))
                                {
                                    // leaveOpen is true, so disposing the GZipStream writes the
                                    // gzip trailer but keeps the temp stream open for the upload.
                                    using (var gzip = new GZipStream(stream, CompressionMode.Compress, true))
                                    {
                                        await source.CopyToAsync(gzip);
                                        await gzip.FlushAsync();
                                    }
                                }
                                // The stream is rewound so the upload reads the compressed content
                                // from the start.
                                stream.Position = 0;
                                // The total shrinks by the bytes saved, e.g. a 1000-byte file
                                // compressed to 300 bytes subtracts 700, so the percentage tracks
                                // the bytes actually sent.
                                Interlocked.Add(ref totalBytes, stream.Length - ((FileInfo)fi).Length);
                            }
                            try
                            {
                                // A failed snapshot is only logged, and the overwrite still goes
                                // ahead.
                                if (snapshotOverwrite)
                                {
                                    try
                                    {
                                        await targetBlob.CreateSnapshotAsync();
                                    }
                                    catch (Exception exc)
                                    {
                                        Log.Exception(exc);
                                    }
                                }

                                // The loop repeats the put only after a 409 conflict has been
                                // dealt with below. A successful put breaks out.
                                while (true)
                                {
                                    Exception exception = null;
                                    try
                                    {
                                        // The put length is the stream's length, which is the
                                        // compressed size when compressing. Resume is passed to
                                        // the generic put only for page blobs.
                                        if (asPageBlob && isVhd)
                                        {
                                            var localTargetBlob = (PageBlob)targetBlob;
                                            await localTargetBlob.PutVhdAsync(path, resume || resumeAll, (bytesUploaded) => parallel.SetProgress(idx, bytesUploaded) );
                                        }
                                        else
                                        {
                                            await targetBlob.PutAsync(path, stream.Length, asPageBlob && (resume || resumeAll), (bytesUploaded) => parallel.SetProgress(idx, bytesUploaded));
                                        }

                                        // Only the original local file is deleted here, and only
                                        // after the put succeeded. The temp file is removed in the
                                        // finally block.
                                        if (behavior.HasFlag(UploadBehavior.DeleteSource))
                                        {
                                            ShellFileOperationHelper.DeleteFiles(owner, new string[] { fi.FullName }, true, true);
                                        }
                                        NotificationManager.ChangeNotify(NotificationEvent.ItemUpdated, new BlobItem(targetBlob));
                                    }
                                    catch (StorageException storageException)
                                    {
                                        Log.Exception(storageException);
                                        // Only a 409 is kept for the conflict handling below. Any
                                        // other storage error goes to the outer handler.
                                        if (storageException.RequestInformation.HttpStatusCode == 409)
                                        {
                                            // blob type mismatch, so delete the target and try again
                                            exception = storageException;
                                        }
                                        else
                                        {
                                            throw;
                                        }
                                    }

                                    if (exception != null)
                                    {
                                        // A block-blob reference with the same name probes what is
                                        // stored there. If a blob of the same type as the target
                                        // already exists, the conflict is real and the original
                                        // error is rethrown. Otherwise the probe blob is deleted,
                                        // whether it was already there or was just created empty,
                                        // and the put is tried again.
                                        var dummyBlob = BlobHelper.GetTargetBlob(target, FileHelper.FileNameToBlobName(relativeName), BlobType.BlockBlob);
                                        try
                                        {
                                            if (await dummyBlob.ExistsAsync())
                                            {
                                                // block blob exists, so just rethrow the PUT exception
                                                if (dummyBlob.Properties.ServerBlobType == targetBlob.Properties.BlobType)
                                                {
                                                    throw exception;
                                                }
                                            }
                                            else
                                            {
                                                // doesn't exist, create a pretend blob temporarily so we can see if this account is block blob-capable
                                                await dummyBlob.PutAsync(new MemoryStream());
                                            }

                                            // now we know that block blob creation is allowed, we can delete the temporary blob and retry the PUT
                                            await dummyBlob.DeleteAsync();

                                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, new BlobItem(dummyBlob));

                                            // if we've got here, we can just try the PUT again - the blob type will have been resolved
                                        }
                                        catch (StorageException firstStorageException)
                                        {
                                            // Any storage failure while probing is logged, and the
                                            // original 409 is reported instead.
                                            Log.Exception(firstStorageException);
                                            // something stopped us creating a temporary block blob, so just drop out to report that
                                            throw exception;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }
                            finally
                            {
                                // This runs whether the put succeeded or failed, so the stream is
                                // always closed and the compressed temp file deleted.
                                stream.Close();
                                if (compress && asPageBlob == false)
                                {
                                    FileHelper.Delete(path);
                                }
                            }
                        }
                        catch (Exception exc1)
                        {
                            // A cancellation-type error cancels every worker and ends the
                            // operation.
                            Exception exc = exc1;
                            Log.Exception(exc);
                            // abort completely if we're going to treat as fatal
                            if (ExceptionHelper.IsCanceled(exc))
                            {
                                token.Cancel();
                                token.Token.ThrowIfCancellationRequested();
                            }

                            // if we're uploading multiple items, see if an error on one is treated as fatal
                            if (items.Length > 1)
                            {
                                lock (context)
                                {
                                    context.Send(_ =>
                                    {
                                        if (token.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        dialog.Mode = OperationMode.Error;
                                        // The timer is suspended so the time spent on the prompt
                                        // does not distort the estimated time remaining. Answering
                                        // Yes lets the other files continue.
                                        dialog.SuspendTimer();
                                        if (TaskDialogMessageBox.Show(dialog.Handle,
                                            string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc), relativeName),
                                            Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                        {
                                            token.Cancel();
                                        }
                                        dialog.ResumeTimer();
                                        dialog.Mode = OperationMode.GetFile;
                                    }, null);
                                    token.Token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // single source item - just rethrow
                                throw;
                            }
                        } // exception handler
                    } // upload a file

                    // This point is reached after a successful upload, or after the user chose to
                    // continue past an error. Either way the file counts as done with its full
                    // length.
                    Interlocked.Increment(ref itemsSoFar);
                    parallel.SetProgress(idx, ((FileInfo)fi).Length);
                }, token.Token);
            }
            finally
            {
                // The wait handle is set even when the method throws or is cancelled, so anything
                // waiting on it is always released.
                if (@event != null)
                {
                    @event.Set();
                }
            }
        }
    }
}
