/*
 * Uploads to and downloads from S3 storage for the explorer UI. Uploads come either from a shell
 * drag-and-drop data object, whose file contents are read over COM into temp files, or from local
 * paths arranged into a folder tree; downloads go either into a caller's stream, with gzip-encoded
 * objects decompressed, or into a local folder. Each multi-item operation shows an
 * OperationsProgressDialog on the calling thread and then runs the work on a thread-pool task.
 * That task sends every dialog update and user prompt back through the captured
 * SynchronizationContext, so callers must be on a thread that has one. One CancellationTokenSource
 * per operation is tripped by the dialog's cancel state, by prompts or by ParallelState, and the
 * dialog is always closed and disposed in the finally block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Mount;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Common;
using FORMATETC = System.Runtime.InteropServices.ComTypes.FORMATETC;
using STGMEDIUM = System.Runtime.InteropServices.ComTypes.STGMEDIUM;
using DVASPECT = System.Runtime.InteropServices.ComTypes.DVASPECT;
using TYMED = System.Runtime.InteropServices.ComTypes.TYMED;

namespace TalraRo.CloudXplorer.AmazonS3
{
    public partial class S3StorageManager : IStorageManager
    {
        /// <summary>
        /// Uploads the files described by a shell drag-and-drop group. items[i] describes the i-th
        /// entry, and its bytes are fetched from the data object with the same index i. Directories
        /// only produce a folder notification, while files are uploaded in parallel with overwrite
        /// prompts and per-file error prompts. Returns once every worker ends, and swallows errors
        /// after showing them.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, IDataObject dataObj, TalraRo.CloudXplorer.Common.DragDrop.FileDescriptor[] items, ICloudItem target)
        {
            // overwriteAll starts from this value. In this overload it stays false, so the first
            // existing object always leads to a prompt unless the user already chose Skip all.
            var forceOverwrite = false;
            // The COM view of the data object is needed for GetData with a FORMATETC whose lindex
            // picks one file's contents. The cast throws if the object does not implement that
            // interface.
            var comDataObj = (System.Runtime.InteropServices.ComTypes.IDataObject)dataObj;
            // Captured on the calling thread. The worker task posts all dialog changes and prompts
            // back through it, because the dialog must only be touched on its own thread.
            var context = SynchronizationContext.Current;
            // Used as the dialog's source item and as the base for building each file's shell item
            // from its relative name.
            var source = DragDropHelper.GetOperationSource(comDataObj);

            // Starts in Preflight mode while totals are computed, and switches to Run once the
            // worker knows the counts.
            var dialog = new OperationsProgressDialog
                             {
                                 Action = OperationAction.Uploading,
                                 Mode = OperationMode.Preflight,
                                 TargetPath = string.Format("{0}:{1}", 
                                                            target.StorageAccount.AccountInfo, 
                                                            IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                                 Item = source,
                             };

            // The timer is reset before showing so that elapsed time and time remaining count from
            // the start of this operation.
            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // One source shared by the dialog callbacks, the prompts and the parallel loop.
            // Cancelling it stops the remaining items, and the outer catch then stays silent.
            var token = new CancellationTokenSource();
            // Policy lookup needs the bucket. The target is assumed to be a BucketItem or a
            // FolderItem, and any other type fails the cast before the try block is entered.
            var encryptionPolicy = IoC.Resolve<S3BucketEncryptionPolicyManager>().Get(target is BucketItem ? ((BucketItem)target).Bucket : ((FolderItem)target).Folder.Bucket);

            try
            {
                await Task.Run(async () =>
                                     {
                                         // skipAll and overwriteAll are shared by all parallel
                                         // workers. They are written only inside context.Send,
                                         // which runs on the UI thread.
                                         var skipAll = false;
                                         var overwriteAll = forceOverwrite;

                                         // Number of finished files, covering uploaded, skipped
                                         // and failed ones. Workers change it with Interlocked,
                                         // and the UI reads it atomically.
                                         var itemsSoFar = 0L;
                                         // Directories carry no content, so they are left out of
                                         // the byte total and the file count. The total may later
                                         // change once a file's real stream length is known.
                                         var totalBytes = items.Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory)).Sum(x => x.Size);

                                         // Send blocks the worker until the UI thread has applied
                                         // the values, so the dialog shows Run mode and its totals
                                         // before any progress arrives.
                                         context.Send(
                                             _ =>
                                                 {
                                                     dialog.Mode = OperationMode.Run;
                                                     dialog.ShowsTimeRemaining = true;
                                                     dialog.TotalValue = 100;
                                                     dialog.TotalCount = (ulong) items.Count(x => !x.FileAttributes.HasFlag(FileAttributes.Directory));
                                                     dialog.TotalSize = (ulong) totalBytes;
                                                 }, 
                                             null);

                                         // Stops before any upload if the dialog was cancelled
                                         // during preflight.
                                         token.Token.ThrowIfCancellationRequested();

                                         // Progress sink passed to ParallelState. completed is
                                         // shown as the dialog's byte count. The returned flag
                                         // tells the caller whether the operation has been
                                         // cancelled.
                                         Func<long, bool> changeProgress = completed =>
                                                                               {
                                                                                   context.Send(
                                                                                       _ =>
                                                                                           {
                                                                                               // CompareExchange with 0 and 0 works as an atomic
                                                                                               // read of the long. It never changes the value,
                                                                                               // because it only writes 0 when the value is already
                                                                                               // 0.
                                                                                               var currentTotalBytes = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                                                                                               // Guards against division by zero when every file is
                                                                                               // empty.
                                                                                               if (currentTotalBytes > 0)
                                                                                               {
                                                                                                   dialog.TotalSize = (ulong)currentTotalBytes;
                                                                                                   // The percentage scale matches TotalValue = 100. For
                                                                                                   // example, 50 MB completed of 200 MB total gives 50
                                                                                                   // * 100 / 200 = 25.
                                                                                                   dialog.Value = (ulong) ((completed * 100) / currentTotalBytes);
                                                                                               }

                                                                                               dialog.Size = (ulong) completed;
                                                                                               dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                                                                               // Cancellation is polled on every progress tick, so
                                                                                               // pressing Cancel takes effect at the next reported
                                                                                               // chunk.
                                                                                               if (dialog.IsCancelled)
                                                                                               {
                                                                                                   token.Cancel();
                                                                                               }
                                                                                           }, 
                                                                                       null);

                                                                                   return token.IsCancellationRequested;
                                                                               };

                                         // Tracks progress per item index. SetProgress(idx, bytes)
                                         // feeds it, and its TotalBytes is used below to compute
                                         // the percentage.
                                         var parallel = new ParallelState(items.Length, changeProgress);

                                         // Iterates over indices rather than descriptors, because
                                         // the index is needed both as the FORMATETC lindex and as
                                         // the ParallelState slot. TaskHelper.UploadDop limits how
                                         // many files run at once.
                                         await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, async idx =>
                                         {
                                             var item = items[idx];

                                             // A directory entry is not uploaded and not counted
                                             // in itemsSoFar. Only the target folder is resolved,
                                             // and listeners are notified that it was created.
                                             if (item.FileAttributes.HasFlag(FileAttributes.Directory))
                                             {
                                                 var folder = target.GetTargetFolder(item.FileName);
                                                 NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
                                                 return;
                                             }
                                             
                                             // Resolves the destination object from the
                                             // descriptor's relative name after AdjustObjectName.
                                             var obj = target.GetTargetObject(item.FileName.AdjustObjectName());

                                             // Shows the current file and its path relative to the
                                             // target, and refreshes the percentage from the bytes
                                             // that ParallelState has accumulated so far.
                                             context.Send(
                                                 _ =>
                                                     {
                                                         dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(source, item.FileName);
                                                         dialog.TargetPath = string.Format("{0}:{1}",
                                                                                           target.Name, 
                                                                                           GetRelativePath(new ObjectItem(obj), target));

                                                         var currentTotalBytes = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                                                         if (currentTotalBytes > 0)
                                                         {
                                                             dialog.TotalSize = (ulong)currentTotalBytes;
                                                             dialog.Value = (ulong)((parallel.TotalBytes * 100) / currentTotalBytes);
                                                         }
                                                         
                                                         dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                                         if (dialog.IsCancelled)
                                                         {
                                                             token.Cancel();
                                                         }
                                                     }, 
                                                 null);

                                             // Stops this worker before the existence check if
                                             // Cancel was pressed during the update above.
                                             token.Token.ThrowIfCancellationRequested();

                                             try
                                             {
                                                 // Skipped entirely once the user has chosen
                                                 // Overwrite all. Otherwise a remote existence check
                                                 // decides whether a prompt is needed.
                                                 if (!overwriteAll && await obj.ExistsAsync())
                                                 {
                                                     var skip = false;
                                                     if (!skipAll)
                                                     {
                                                         // The lock on context means that only one worker at
                                                         // a time can wait for an overwrite prompt, so
                                                         // parallel files never open several prompts at once.
                                                         lock (context)
                                                         {
                                                             context.Send(
                                                                 _ =>
                                                                     {
                                                                         // Re-checked on the UI thread, because another
                                                                         // worker's prompt may have cancelled the operation
                                                                         // or set an apply-to-all choice while this worker
                                                                         // waited for the lock.
                                                                         if (token.IsCancellationRequested || overwriteAll || skipAll)
                                                                         {
                                                                             return;
                                                                         }

                                                                         var applyToAll = false;
                                                                         // Cancel stops the whole operation and Ignore skips
                                                                         // this object. Any other result leaves skip false,
                                                                         // so the object is overwritten.
                                                                         switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle, obj.Name, out applyToAll))
                                                                         {
                                                                             case DialogResult.Cancel:
                                                                                 token.Cancel();
                                                                                 break;
                                                                             case DialogResult.Ignore:
                                                                                 skip = true;
                                                                                 break;
                                                                         }

                                                                         // With the apply-to-all box ticked, Ignore becomes
                                                                         // Skip all and an overwrite becomes Overwrite all
                                                                         // for the workers that follow.
                                                                         skipAll = skip && applyToAll;
                                                                         overwriteAll = !skip && applyToAll;
                                                                     }, 
                                                                 null);
                                                         }

                                                         // Ends this worker right away if the prompt was
                                                         // cancelled.
                                                         token.Token.ThrowIfCancellationRequested();
                                                     }

                                                     // A skipped file still counts as finished, and its
                                                     // full size is credited, so the count and the
                                                     // percentage can still reach their totals.
                                                     if (skip || skipAll)
                                                     {
                                                         Interlocked.Increment(ref itemsSoFar);

                                                         // A true result from SetProgress is treated as a
                                                         // request to cancel.
                                                         if (parallel.SetProgress(idx, item.Size))
                                                         {
                                                             token.Cancel();
                                                         }

                                                         return;
                                                     }
                                                 }

                                                 // check all metadata sources starting from the bucket
                                                 var defaultAttributes = IoC.Resolve<DefaultAttributesManager>().GetRecursive(new ObjectItem(obj));
                                                 // A null result means no default attributes apply
                                                 // anywhere along the chain. The fallbacks below
                                                 // still fill in ContentType and CacheControl.
                                                 if (defaultAttributes != null)
                                                 {
                                                     // Empty values do not overwrite, so each property is
                                                     // taken only from a source that actually sets it.
                                                     if (!string.IsNullOrEmpty(defaultAttributes.ContentType))
                                                     {
                                                         obj.Properties.ContentType = defaultAttributes.ContentType;
                                                     }

                                                     if (!string.IsNullOrEmpty(defaultAttributes.ContentEncoding))
                                                     {
                                                         obj.Properties.ContentEncoding = defaultAttributes.ContentEncoding;
                                                     }

                                                     if (!string.IsNullOrEmpty(defaultAttributes.ContentLanguage))
                                                     {
                                                         obj.Properties.ContentLanguage = defaultAttributes.ContentLanguage;
                                                     }

                                                     if (!string.IsNullOrEmpty(defaultAttributes.CacheControl))
                                                     {
                                                         obj.Properties.CacheControl = defaultAttributes.CacheControl;
                                                     }

                                                     if (!string.IsNullOrEmpty(defaultAttributes.ContentDisposition))
                                                     {
                                                         // $FILENAME is replaced with the object name. For
                                                         // example, "attachment; filename=$FILENAME" for
                                                         // a.txt becomes "attachment; filename=a.txt".
                                                         obj.Properties.ContentDisposition = defaultAttributes.ContentDisposition.Replace("$FILENAME", obj.Name);
                                                     }
                                                 }

                                                 // When no default sets a content type, one is
                                                 // derived from the object name by
                                                 // ContentTypeManager.
                                                 if (string.IsNullOrEmpty(obj.Properties.ContentType))
                                                 {
                                                     obj.Properties.ContentType = ContentTypeManager.GetContentType(obj.Name);
                                                 }

                                                 // The same fallback applies to CacheControl, derived
                                                 // from the name when the defaults leave it empty.
                                                 if (string.IsNullOrEmpty(obj.Properties.CacheControl))
                                                 {
                                                     obj.Properties.CacheControl = CacheControlManager.GetCacheControl(obj.Name);
                                                 }

                                                 // The bucket's encryption policy applies to every
                                                 // uploaded object. A KMS key id is attached only for
                                                 // the KMS method.
                                                 if (encryptionPolicy != null)
                                                 {
                                                     obj.Properties.Encryption = encryptionPolicy.Method;
                                                     if (encryptionPolicy.Method == S3EncryptionMethod.KMS)
                                                     {
                                                         obj.Properties.EncryptionKeyId = encryptionPolicy.KeyArn;
                                                     }
                                                 }

                                                 // Asks for the shell FileContents format for the
                                                 // entry at index idx. Either an HGLOBAL or an
                                                 // IStream is accepted.
                                                 var format = new FORMATETC()
                                                                  {
                                                                      cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                                                                      dwAspect = DVASPECT.DVASPECT_CONTENT,
                                                                      lindex = idx,
                                                                      tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM,
                                                                  };

                                                 STGMEDIUM medium;
                                                 // GetData fills the medium, which must be released
                                                 // afterwards. That release happens in the finally
                                                 // block further down.
                                                 comDataObj.GetData(ref format, out medium);

                                                 try
                                                 {
                                                     // Only HGLOBAL and IStream media can be read through
                                                     // DragDropHelper.GetStream. Any other medium fails
                                                     // this file.
                                                     if (medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL) == false && medium.tymed.HasFlag(TYMED.TYMED_ISTREAM) == false)
                                                     {
                                                         throw new ApplicationException("Unknown storage medium.");
                                                     }

                                                     // GetTempFileName creates an empty file, so
                                                     // FileMode.Open is used. The content is first copied
                                                     // there so that its exact length is known and the
                                                     // stream can be rewound before PutAsync.
                                                     var stream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                                                     var stm = DragDropHelper.GetStream(medium);

                                                     try
                                                     {
                                                         // 64 KB chunks. pcbRead is unmanaged memory that
                                                         // IStream.Read writes its byte count into.
                                                         var buffer = new byte[65536];
                                                         var pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                                                         try
                                                         {
                                                             int bytesRead;
                                                             do
                                                             {
                                                                 // IStream.Read reports how many bytes it delivered
                                                                 // through pcbRead rather than through a return
                                                                 // value, so the count is read back from unmanaged
                                                                 // memory.
                                                                 stm.Read(buffer, buffer.Length, pcbRead);
                                                                 bytesRead = Marshal.ReadInt32(pcbRead);
                                                                 
                                                                 // A chunk of zero bytes writes nothing.
                                                                 if (bytesRead > 0)
                                                                 {
                                                                     await stream.WriteAsync(buffer, 0, bytesRead);
                                                                 }
                                                             }
                                                             while(bytesRead == buffer.Length);
                                                         }
                                                         finally
                                                         {
                                                             // Freed even if a read or write throws, so the
                                                             // unmanaged int does not leak.
                                                             Marshal.FreeCoTaskMem(pcbRead);
                                                         }

                                                         // Flushed and rewound so that the upload reads the
                                                         // whole temp file from its first byte.
                                                         await stream.FlushAsync();
                                                         stream.Position = 0;

                                                         // Descriptor sizes can differ from the real content.
                                                         // For example, a declared size of 1000 with 1200
                                                         // bytes read adds 200 to totalBytes, which keeps the
                                                         // percentage consistent.
                                                         if (item.Size != stream.Length)
                                                         {
                                                             Interlocked.Add(ref totalBytes, stream.Length - item.Size);
                                                         }

                                                         // The length is set from the buffered file rather
                                                         // than from the descriptor, and it is set before the
                                                         // upload starts.
                                                         obj.Properties.Length = stream.Length;

                                                         // Each progress report records this file's uploaded
                                                         // bytes in its ParallelState slot. The result of
                                                         // SetProgress is returned to PutAsync.
                                                         await obj.PutAsync(stream, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                                                         // Counted only after a successful PutAsync.
                                                         Interlocked.Increment(ref itemsSoFar);

                                                         NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ObjectItem(obj));
                                                     }
                                                     finally
                                                     {
                                                         // The COM stream is released, the temp file closed
                                                         // and then deleted, whether the upload succeeded or
                                                         // not.
                                                         if (stm != null)
                                                         {
                                                             Marshal.ReleaseComObject(stm);
                                                         }

                                                         stream.Close();
                                                         FileHelper.Delete(stream.Name);
                                                     }

                                                     // Returns from inside the try block so that the
                                                     // medium release in the finally block still runs.
                                                     return;
                                                 }
                                                 finally
                                                 {
                                                     // Releases the STGMEDIUM filled by GetData, on
                                                     // success and failure alike.
                                                     DragDropHelper.ReleaseStgMedium(ref medium);
                                                 }
                                             }
                                             catch (Exception exc)
                                             {
                                                 // Every failure is logged before it is classified,
                                                 // including cancellations.
                                                 Log.Exception(exc);
                                                 // A cancellation-type exception cancels all workers
                                                 // and is rethrown as OperationCanceledException,
                                                 // with no error prompt.
                                                 if (exc.IsCanceled())
                                                 {
                                                     token.Cancel();
                                                     token.Token.ThrowIfCancellationRequested();
                                                 }

                                                 // With one item there is nothing to continue with,
                                                 // so the exception is rethrown to the outer catch,
                                                 // which shows it and ends the operation.
                                                 if (items.Length > 1)
                                                 {
                                                     // Shares the lock with the overwrite prompt, so only
                                                     // one dialog at a time is shown over the progress
                                                     // window.
                                                     lock (context)
                                                     {
                                                         context.Send(
                                                             _ =>
                                                                 {
                                                                     // Once another worker or prompt has cancelled, later
                                                                     // failures are dropped without asking again.
                                                                     if (token.IsCancellationRequested)
                                                                     {
                                                                         return;
                                                                     }

                                                                     // The halted mode and the paused timer keep the
                                                                     // user's thinking time out of the time-remaining
                                                                     // estimate. Both are restored afterwards.
                                                                     dialog.Mode = OperationMode.ErrorsHalted;
                                                                     dialog.SuspendTimer();

                                                                     // Yes continues with the remaining files, and any
                                                                     // other answer cancels the operation.
                                                                     if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.Continue, exc.GetExceptionMessage(), obj.Path), Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                                                     {
                                                                         token.Cancel();
                                                                     }

                                                                     dialog.ResumeTimer();
                                                                     dialog.Mode = OperationMode.Run;
                                                                 }, 
                                                             null);

                                                         token.Token.ThrowIfCancellationRequested();
                                                     }

                                                     // The failed file counts as finished, and its
                                                     // declared size is credited so that the progress can
                                                     // still complete.
                                                     Interlocked.Increment(ref itemsSoFar);
                                                     parallel.SetProgress(idx, item.Size);
                                                     return;
                                                 }

                                                 throw;
                                             }
                                         }, token.Token);
                                     }, token.Token);
            }
            catch (Exception exc)
            {
                // A cancellation, whether by the user or by a No answer, ends silently. Only real
                // errors are shown, with the dialog halted.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, exc.GetExceptionMessage(), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // For an asynchronous drag source, EndOperation must be called so the source
                // learns that the transfer is over. It reports S_OK with a Copy effect even when
                // the upload failed or was cancelled.
                var async = DragDropHelper.GetAsync(dataObj);
                if (async != null)
                {
                    async.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                }

                // Disposed only after the worker task has finished, because the awaited Task.Run
                // does not complete before that.
                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Uploads local files and folders to the target. UploadBehavior flags select compression,
        /// forced overwrite and whether the call blocks. Without the Asynchronous flag, the calling
        /// thread pumps window messages until the work ends. With the flag, the work is simply
        /// awaited. Errors are shown, not thrown.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state)
        {
            // Both flags are handed to UploadFolderAsync. ForceOverwrite skips the existence
            // prompts there.
            var compress = behavior.HasFlag(UploadBehavior.Compress);
            var forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);

            var context = SynchronizationContext.Current;
            // A null event means asynchronous mode. Otherwise the event is signalled by the worker
            // when it finishes, so the blocking wait loop below can end.
            var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);

            // The source path comes from items[0], so an empty array fails here before the dialog
            // is shown.
            var dialog = new OperationsProgressDialog
                             {
                                 Action = OperationAction.Uploading,
                                 Mode = OperationMode.Preflight,
                                 TargetPath = string.Format("{0}:{1}", 
                                                            target.StorageAccount.AccountInfo,
                                                            IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                                 SourcePath = Path.GetDirectoryName(items[0]),
                             };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();
            // As in the other overload, the target must be a BucketItem or a FolderItem for the
            // bucket lookup.
            var encryptionPolicy = IoC.Resolve<S3BucketEncryptionPolicyManager>().Get(target is BucketItem ? ((BucketItem)target).Bucket : ((FolderItem)target).Folder.Bucket);

            try
            {
                // The task is stored rather than awaited at once, so the blocking branch can wait
                // on the event first and then observe the task's result.
                var task = Task.Run(async () =>
                                            {
                                                try
                                                {
                                                    // The local paths are turned into a tree. That tree
                                                    // drives the upload and also gives the byte total
                                                    // through CalculateSize.
                                                    var rootNode = BuildTree(items);
                                                    // The map is built from the tree and the target, and
                                                    // it is passed to UploadFolderAsync.
                                                    var map = CreateMap(rootNode, target);

                                                    var itemsSoFar = 0L;
                                                    var totalBytes = CalculateSize(rootNode);

                                                    context.Send(
                                                        _ =>
                                                            {
                                                                dialog.Mode = OperationMode.Run;
                                                                dialog.ShowsTimeRemaining = true;
                                                                dialog.TotalValue = 100;
                                                                // TotalCount is the number of top-level paths passed
                                                                // in, while the completion callback below counts
                                                                // each uploaded object.
                                                                dialog.TotalCount = (ulong) items.Count();
                                                                dialog.TotalSize = (ulong) totalBytes;
                                                            },
                                                        null);

                                                    token.Token.ThrowIfCancellationRequested();

                                                    // Same progress sink as in the drag-and-drop upload:
                                                    // it shows completed bytes as a percentage of the
                                                    // atomically read total and turns a dialog cancel
                                                    // into token cancellation.
                                                    Func<long, bool> changeProgress = completed =>
                                                                                          {
                                                                                              context.Send(
                                                                                                  _ =>
                                                                                                      {
                                                                                                          // An atomic read, matching the reads in the other
                                                                                                          // progress sinks in this file.
                                                                                                          var currentTotalBytes = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                                                                                                          if (currentTotalBytes > 0)
                                                                                                          {
                                                                                                              dialog.TotalSize = (ulong)currentTotalBytes;
                                                                                                              dialog.Value = (ulong)((completed * 100) / currentTotalBytes);
                                                                                                          }

                                                                                                          dialog.Size = (ulong) completed;
                                                                                                          dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                                                                                          if (dialog.IsCancelled)
                                                                                                          {
                                                                                                              token.Cancel();
                                                                                                          }
                                                                                                      },
                                                                                                  null);

                                                                                              return token.IsCancellationRequested;
                                                                                          };

                                                    // The ParallelState has one slot per top-level path.
                                                    var parallel = new ParallelState(items.Length, changeProgress);

                                                    // The tuple bundles the UI context, the progress
                                                    // state, the token and the dialog, so that
                                                    // UploadFolderAsync can report progress and prompt.
                                                    // The last argument runs for each uploaded object,
                                                    // counting it and sending a creation notification.
                                                    await UploadFolderAsync(rootNode, 
                                                                            forceOverwrite, 
                                                                            compress, 
                                                                            Tuple.Create(context, parallel, token, dialog), 
                                                                            encryptionPolicy, 
                                                                            map, 
                                                                            (item, obj) => 
                                                                                {
                                                                                    Interlocked.Increment(ref itemsSoFar); 
                                                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ObjectItem(obj));
                                                                                });
                                                }
                                                finally
                                                {
                                                    // Signalled in finally so that the blocking wait
                                                    // loop also ends after an exception or a
                                                    // cancellation inside the worker.
                                                    if (@event != null)
                                                    {
                                                        @event.Set();
                                                    }
                                                }
                                            }, token.Token);

                if (@event != null)
                {
                    // Waits in 250 ms steps and runs Application.DoEvents between them. This keeps
                    // the progress dialog responsive, Cancel button included, while this thread
                    // blocks.
                    while(WaitHandle.WaitAny(new WaitHandle[] { @event }, TimeSpan.FromMilliseconds(250)) == WaitHandle.WaitTimeout)
                    {
                        Application.DoEvents();
                    }

                    // Cleared after disposal, so the event is disposed exactly once on this path.
                    @event.Dispose();
                    @event = null;

                    // In blocking mode, the task is waited on synchronously, so an exception inside
                    // it still reaches the catch below.
                    task.GetAwaiter().GetResult();
                    // The blocking path ends here. The remaining await is only for asynchronous
                    // mode.
                    return;
                }

                await task;
            }
            catch (Exception exc)
            {
                // As in the other operations, a cancellation ends quietly and any other exception
                // is shown in a message box.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, exc.GetExceptionMessage(), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Writes one object's content into the caller's stream. Items inside a mounted archive use
        /// their mount's download. Objects stored with gzip content encoding are written
        /// decompressed, and all other objects are written as stored. The callback is polled during
        /// the transfer, and its result is passed back to the download as the progress function's
        /// return value.
        /// </summary>
        public async Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<bool> callback)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The byte count is ignored. Without a callback the function always returns false.
            // Otherwise the callback's result is returned.
            Func<long, bool> transferFunction = _ => callback != null && callback();
            // Mount items download through their own implementation. The wrapper lets the callback
            // be polled as bytes pass through.
            if (item is IMountItem)
            {
                using (var wrapper = new ProgressAwareStream(stream, transferFunction))
                {
                    await ((IMountItem)item).DownloadAsync(wrapper);
                }

                return;
            }

            // Any item that is neither a mount item nor an ObjectItem fails this cast.
            var obj = ((ObjectItem)item).Object;
            // The match is case-insensitive, so "GZIP" is decompressed as well. Any other encoding
            // is copied raw.
            if ("gzip".Equals(obj.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
            {
                // The compressed object is first downloaded in full to a temp file, which is then
                // rewound and decompressed into the caller's stream.
                var tempFileName = Path.GetTempFileName();
                try
                {
                    using (var tempStream = new FileStream(tempFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                    {
                        await obj.GetAsync(tempStream, transferFunction);

                        tempStream.Seek(0, SeekOrigin.Begin);

                        // Disposing the GZipStream also closes tempStream, which is why the temp
                        // file can be deleted afterwards.
                        using (var gzip = new GZipStream(tempStream, CompressionMode.Decompress))
                        {
                            await gzip.CopyToAsync(stream);
                        }

                        return;
                    }
                }
                finally
                {
                    // Runs after the streams are closed and on every path, including failed
                    // downloads.
                    FileHelper.Delete(tempFileName);
                }
            }

            await obj.GetAsync(stream, transferFunction);
        }

        /// <summary>
        /// Downloads the chosen items into a local folder. Folders are expanded into their files,
        /// and files are fetched in parallel by DownloadFileAsync with shared overwrite choices.
        /// Returns true when no exception escapes, and false otherwise after any error has been
        /// shown.
        /// </summary>
        public async Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state)
        {
            // Every item's local path is formed relative to this parent of the first item. The
            // array must not be empty.
            var source = items[0].GetParent();
            var context = SynchronizationContext.Current;

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Downloading,
                Mode = OperationMode.Preflight,
                SourcePath = string.Format("{0}:{1}",
                                           source.StorageAccount.AccountInfo, 
                                           IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                TargetPath = target,
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // The dialog's handle is read here on the UI thread, so that DownloadFileAsync can
            // parent its prompts to it from the worker.
            var handleRef = dialog.HandleRef;

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                                     {
                                         // Created on the worker thread before any file is
                                         // written. Nested folders are created along with it.
                                         if (Directory.Exists(target) == false)
                                         {
                                             Directory.CreateDirectory(target);
                                         }

                                         // Passed by ref to every DownloadFileAsync call, so that
                                         // an apply-to-all choice made for one file carries over
                                         // to all later ones.
                                         var skipAll = false;
                                         var overwriteAll = false;

                                         var itemsSoFar = 0L;
                                         // Uses each item's TotalSize, so folders contribute the
                                         // combined size of their content.
                                         var totalBytes = items.Sum(x => x.TotalSize);

                                         context.Send(
                                             _ =>
                                                 {
                                                     dialog.Mode = OperationMode.Run;
                                                     dialog.ShowsTimeRemaining = true;
                                                     dialog.TotalValue = 100;
                                                     dialog.TotalCount = (ulong)items.Length;
                                                     dialog.TotalSize = (ulong)totalBytes;
                                                 }, 
                                             null);

                                         token.Token.ThrowIfCancellationRequested();

                                         // Sink for byte progress from ParallelState: it shows
                                         // completed bytes as a percentage of the total and turns
                                         // a dialog cancel into token cancellation.
                                         Func<long, bool> transferFunction = completed =>
                                                                                 {
                                                                                     context.Send(
                                                                                         _ =>
                                                                                             {
                                                                                                 // An atomic read of the shared total, as in the
                                                                                                 // upload sinks.
                                                                                                 var currentTotalBytes = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                                                                                                 if (currentTotalBytes > 0)
                                                                                                 {
                                                                                                     dialog.TotalSize = (ulong)currentTotalBytes;
                                                                                                     dialog.Value = (ulong)((completed * 100) / currentTotalBytes);
                                                                                                 }

                                                                                                 dialog.Size = (ulong)completed;
                                                                                                 dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                                                                                 if (dialog.IsCancelled)
                                                                                                 {
                                                                                                     token.Cancel();
                                                                                                 }
                                                                                             }, 
                                                                                         null);

                                                                                     return token.IsCancellationRequested;
                                                                                 };

                                         var parallelState = new ParallelState(items.Length, transferFunction);
                                         // Called per file with its local name. It shows the file
                                         // as both the current item and the target, refreshes the
                                         // count and the percentage, and returns whether the
                                         // operation is cancelled.
                                         Func<string, bool> changeFunction = fileName =>
                                                                                 {
                                                                                     context.Send(
                                                                                         _ =>
                                                                                             {
                                                                                                 dialog.Item = fileName;
                                                                                                 dialog.TargetPath = fileName;

                                                                                                 dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                                                                                 var currentTotalBytes = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                                                                                                 if (currentTotalBytes > 0)
                                                                                                 {
                                                                                                     dialog.TotalSize = (ulong)currentTotalBytes;
                                                                                                     // The percentage comes from the bytes accumulated in
                                                                                                     // ParallelState. For example, 30 MB of a 120 MB
                                                                                                     // total gives 25.
                                                                                                     dialog.Value = (ulong)((parallelState.TotalBytes * 100) / currentTotalBytes);
                                                                                                 }

                                                                                                 if (dialog.IsCancelled)
                                                                                                 {
                                                                                                     token.Cancel();
                                                                                                 }
                                                                                             }, 
                                                                                         null);

                                                                                     return token.IsCancellationRequested;
                                                                                 };

                                         // Each index is one selected item. TaskHelper.DownloadDop
                                         // limits how many run at once, and the files of a folder
                                         // are downloaded one after another inside its worker.
                                         await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.DownloadDop, async idx =>
                                         {
                                             var item = items[idx];

                                             var folderItem = item as FolderItem;
                                             if (folderItem != null)
                                             {
                                                 var fol = folderItem.Folder;
                                                 // Every object returned by GetFiles(true) is saved
                                                 // under the local path that GetTargetFile builds
                                                 // from the target folder, the common parent and the
                                                 // object.
                                                 foreach (var file in fol.GetFiles(true))
                                                 {
                                                     var fileName = GetTargetFile(target, source, new ObjectItem(file));
                                                     // skipAll and overwriteAll are captured locals, so
                                                     // passing them by ref lets prompts in one worker
                                                     // update the choices seen by the others.
                                                     await DownloadFileAsync(handleRef, ref skipAll, ref overwriteAll, new ObjectItem(file), fileName, behavior, changeFunction, parallelState);

                                                     Interlocked.Increment(ref itemsSoFar);

                                                     parallelState.SetProgress(idx, 0);
                                                 }

                                                 return;
                                             }

                                             var mountFolder = item as MountFolderItem;
                                             // A folder inside a mounted archive is listed with
                                             // the token, so a cancellation also stops the
                                             // listing.
                                             if (mountFolder != null)
                                             {
                                                 // A folder inside a mounted archive is expanded
                                                 // into the files beneath it, as the mount point
                                                 // lists them.
                                                 foreach (ICloudBlobItem file in await mountFolder.MountPoint.ListAsync(mountFolder.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token.Token))
                                                 {
                                                     await DownloadFileAsync(handleRef, ref skipAll, ref overwriteAll, file, GetTargetFile(target, source, file), behavior, changeFunction, parallelState);

                                                     Interlocked.Increment(ref itemsSoFar);
                                                 }

                                                 return;
                                             }

                                             // A selected item that is neither kind of folder is
                                             // treated as a single blob. Other item types fail
                                             // this cast.
                                             var name = GetTargetFile(target, source, (ICloudBlobItem)item);

                                             await DownloadFileAsync(handleRef, ref skipAll, ref overwriteAll, item, name, behavior, changeFunction, parallelState);

                                             Interlocked.Increment(ref itemsSoFar);

                                             // Once the file is done, its full size is credited to
                                             // this index, so the percentage reflects the finished
                                             // item.
                                             parallelState.SetProgress(idx, item.TotalSize);
                                         },
                                         token.Token);
                                     }, 
                                     token.Token);

                // Reached only when the worker finished without an exception.
                return true;
            }
            catch (Exception exc)
            {
                // Cancellation exceptions also land here and return false, but without a message
                // box.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, exc.GetExceptionMessage(), Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return false;
            }
            finally
            {
                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
    }
}
