/*
 * Uploads local files or shell drag-and-drop content into Google Storage objects and downloads
 * objects back to local streams and files, showing progress in an OperationsProgressDialog. Each
 * public operation captures SynchronizationContext.Current on entry and runs its work on a
 * thread-pool task. Every dialog change and prompt goes back through context.Send, so these
 * methods expect to start on the thread that owns the dialog. The two uploads run items in
 * parallel through ParallelHelper.ForEachAsync and share per-call state across the item lambdas:
 * the skipAll and overwriteAll answers, an Interlocked item counter, and one
 * CancellationTokenSource. Downloads find objects with DiscoverAsync, write them one at a time
 * through DownloadBlobAsync, and use CombineWithinFolder to keep every written path inside the
 * target folder.
 */
using System;
using TalraRo.CloudXplorer.WindowsAzure;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using IDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using IStream = System.Runtime.InteropServices.ComTypes.IStream;
using ItemCollection = System.Windows.Forms.ListView.ListViewItemCollection;
using Marshal = System.Runtime.InteropServices.Marshal;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {
        #region IStorageManager Members

        /// <summary>
        /// Uploads the files described by shell FileDescriptors in a drag-and-drop data object into
        /// target. Directory descriptors become folders. The bytes of each file are read from the
        /// data object's FileContents format at that descriptor's index and copied to a temp file
        /// before the put. The finally block always ends the shell's async drag operation and
        /// closes the dialog, whether the upload succeeds, fails or is cancelled.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, System.Windows.Forms.IDataObject dataObj,
            FileDescriptor[] items, ICloudItem target)
        {
            // Because this is false, every existing object raises the overwrite prompt until the
            // user answers with apply-to-all.
            const bool forceOverwrite = false;
            // The COM form of the data object is needed for GetData with FORMATETC and STGMEDIUM
            // further down.
            var comDataObj = (IDataObject)dataObj;
            var context = SynchronizationContext.Current;
            // The operation source feeds the dialog and is used to build a shell item for each
            // file being uploaded.
            var source = DragDropHelper.GetOperationSource(comDataObj);

            // The dialog starts in Preflight mode and switches to Run once the totals are known
            // inside the task.
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Uploading,
                Mode = OperationMode.Preflight,
                TargetPath =
                    string.Format("{0}:{1}", target.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                Source = source
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // This one token source is shared by the dialog checks, the overwrite and error
            // prompts and the parallel loop, so a single Cancel stops every remaining item.
            var token = new CancellationTokenSource();

            try
            {
                // The await resumes on the captured context, so the catch and finally blocks below
                // touch the dialog on its own thread.
                await Task.Run(async () =>
                {
                    // These flags are shared by every parallel item lambda. They are written only
                    // inside context.Send under lock(context), so an apply-to-all answer carries
                    // over to all later items.
                    var skipAll = false;
                    var overwriteAll = forceOverwrite;

                    // Several items run at once, so this counter is changed with Interlocked. It
                    // is read with CompareExchange(ref x, 0, 0), which returns the current value
                    // and leaves it unchanged.
                    long itemsSoFar = 0;

                    // calculate size without directories
                    long totalBytes = items
                        .Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory))
                        .Sum(x => x.Size);

                    // Send blocks until the delegate has run on the dialog's thread, so the totals
                    // are in place before any item reports progress.
                    context.Send(_ =>
                    {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        // With TotalValue at 100, Value is a percentage. For example, 250 bytes
                        // done out of 1000 gives Value 25.
                        dialog.TotalValue = 100;
                        // Directory descriptors are left out of both the count and the size, and
                        // the directory branch below never increments itemsSoFar either.
                        dialog.TotalCount = (ulong)items.Count(x => !x.FileAttributes.HasFlag(FileAttributes.Directory));
                        dialog.TotalSize = (ulong)totalBytes;
                    }, null);

                    token.Token.ThrowIfCancellationRequested();

                    // This callback is handed to ParallelState. It receives a completed byte
                    // count, shows it as Size and as a percentage, and returns true once
                    // cancellation has been requested.
                    Func<long, bool> callback = completed =>
                    {
                        context.Send(_ =>
                        {
                            // Another item can change totalBytes when its real length differs from
                            // its descriptor size, so the value is read atomically and TotalSize
                            // is refreshed on every report.
                            long fi = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                            // This guard avoids a division by zero when there are only directories
                            // or every file is empty.
                            if (fi > 0)
                            {
                                dialog.TotalSize = (ulong)fi;
                                // Multiplying before dividing in ulong keeps integer precision.
                                // For example, 3 of 7 bytes gives 300 / 7 = 42.
                                dialog.Value = ((ulong)completed * 100) / (ulong)fi;
                            }

                            dialog.Size = (ulong)completed;
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        // The token is read after Send returns, so a cancel pressed in the dialog
                        // during this same report is already seen.
                        return token.IsCancellationRequested;
                    };

                    // ParallelState holds one progress slot per index. Items report into it
                    // through SetProgress(idx, bytes), and parallel.TotalBytes sums those slots.
                    var parallel = new ParallelState(items.Length, callback);

                    // The loop runs over indexes rather than descriptors because the index also
                    // serves as the FORMATETC lindex that picks that file's contents. Concurrency
                    // is capped at TaskHelper.UploadDop, and the shared token stops scheduling
                    // once cancelled.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length),
                        TaskHelper.UploadDop, async idx =>
                        {
                            FileDescriptor item = items[idx];

                            // A directory only creates and announces the target folder. It adds no
                            // bytes and is never counted in itemsSoFar.
                            if (item.FileAttributes.HasFlag(FileAttributes.Directory))
                            {
                                GsFolder folder = ObjectHelper.GetTargetFolder(target, item.FileName);
                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
                            }
                            else
                            {
                                // The descriptor's relative file name goes through
                                // AdjustObjectName before it is mapped to an object under target.
                                GsObject targetObj =
                                    ObjectHelper.GetTargetObject(target,
                                        FileHelper.AdjustObjectName(item.FileName));

                                // Shows the current item and its destination, and recomputes the
                                // percentage from the bytes reported so far across all items.
                                context.Send(_ =>
                                {
                                    dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(source, item.FileName);
                                    dialog.TargetPath = string.Format("{0}:{1}", target.Name,
                                        GetRelativePath(new ObjectItem(targetObj), target));

                                    long fi = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                                    if (fi > 0)
                                    {
                                        dialog.TotalSize = (ulong)fi;
                                        dialog.Value = ((ulong)parallel.TotalBytes * 100) / (ulong)fi;
                                    }

                                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                // Checked after the dialog update, so a cancel pressed while this
                                // item was being shown stops it before any storage call.
                                token.Token.ThrowIfCancellationRequested();

                                try
                                {
                                    // Overwrite content / check if to skip
                                    if (!overwriteAll && await targetObj.ExistsAsync())
                                    {
                                        // This is local to the current item. It is set inside the
                                        // Send delegate, which runs synchronously, so its value is
                                        // visible right after Send returns.
                                        bool skip = false;

                                        if (!skipAll)
                                        {
                                            // Locking on the context serializes prompts from
                                            // parallel items, so only one overwrite dialog is open
                                            // at a time. The flags are checked again inside
                                            // because another item's answer may have set
                                            // apply-to-all, or cancelled, while this one waited.
                                            lock (context)
                                            {
                                                context.Send(_ =>
                                                {
                                                    if (token.IsCancellationRequested || overwriteAll || skipAll)
                                                    {
                                                        return;
                                                    }

                                                    bool applyToAll;

                                                    // Cancel stops every item and Ignore skips this
                                                    // object. Any other result leaves skip false, so the
                                                    // object is overwritten.
                                                    switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle,
                                                        targetObj.Name, out applyToAll))
                                                    {
                                                        case DialogResult.Cancel:
                                                            token.Cancel();
                                                            break;
                                                        case DialogResult.Ignore:
                                                            skip = true;
                                                            break;
                                                    }

                                                    // For example, Ignore with apply-to-all sets
                                                    // skipAll, and later existing objects are skipped
                                                    // without a prompt. Overwrite with apply-to-all sets
                                                    // overwriteAll, and later items skip the ExistsAsync
                                                    // check. Without apply-to-all, both flags become
                                                    // false.
                                                    skipAll = skip && applyToAll;
                                                    overwriteAll = !skip && applyToAll;
                                                }, null);
                                            }

                                            token.Token.ThrowIfCancellationRequested();
                                        }

                                        // A skipped item still counts as done, and its full
                                        // descriptor size is reported so the percentage can reach
                                        // 100.
                                        if (skip || skipAll)
                                        {
                                            Interlocked.Increment(ref itemsSoFar);

                                            // A true result from SetProgress is taken as a request
                                            // to stop all items.
                                            if (parallel.SetProgress(idx, item.Size))
                                            {
                                                token.Cancel();
                                            }

                                            // Returning here bypasses the counting at the end of
                                            // the lambda, so a skipped item is counted only once.
                                            return;
                                        }
                                    }

                                    // Default attributes are resolved for the target object. Each
                                    // non-empty value overrides the matching object property.
                                    DefaultAttributes attrs =
                                        IoC.Resolve<DefaultAttributesManager>()
                                            .GetRecursive(new ObjectItem(targetObj));

                                    if (attrs != null)
                                    {
                                        if (!string.IsNullOrEmpty(attrs.ContentType))
                                        {
                                            targetObj.Properties.ContentType = attrs.ContentType;
                                        }

                                        if (!string.IsNullOrEmpty(attrs.ContentEncoding))
                                        {
                                            targetObj.Properties.ContentEncoding = attrs.ContentEncoding;
                                        }

                                        if (!string.IsNullOrEmpty(attrs.ContentLanguage))
                                        {
                                            targetObj.Properties.ContentLanguage = attrs.ContentLanguage;
                                        }

                                        if (!string.IsNullOrEmpty(attrs.CacheControl))
                                        {
                                            targetObj.Properties.CacheControl = attrs.CacheControl;
                                        }

                                        if (!string.IsNullOrEmpty(attrs.ContentDisposition))
                                        {
                                            // The $FILENAME placeholder is replaced with the
                                            // object name. For example, "attachment;
                                            // filename=$FILENAME" becomes "attachment;
                                            // filename=a.txt".
                                            targetObj.Properties.ContentDisposition = attrs.ContentDisposition
                                                .Replace("$FILENAME", targetObj.Name);
                                        }
                                    }

                                    // Name-based content type and cache control are used only when
                                    // no default attribute filled them in.
                                    if (string.IsNullOrEmpty(targetObj.Properties.ContentType))
                                    {
                                        targetObj.Properties.ContentType = ContentTypeManager.GetContentType(targetObj.Name);
                                    }

                                    if (string.IsNullOrEmpty(targetObj.Properties.CacheControl))
                                    {
                                        targetObj.Properties.CacheControl = CacheControlManager.GetCacheControl(targetObj.Name);
                                    }

                                    // This requests the FileContents format for the descriptor at
                                    // position idx, accepting either an HGLOBAL or an IStream
                                    // medium.
                                    var fmt = new FORMATETC
                                    {
                                        cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                                        dwAspect = DVASPECT.DVASPECT_CONTENT,
                                        lindex = idx,
                                        tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                                    };

                                    STGMEDIUM medium;
                                    // A failure here is caught below like any other upload error
                                    // for this item.
                                    comDataObj.GetData(ref fmt, out medium);

                                    try
                                    {
                                        // Any medium other than the two requested kinds is
                                        // rejected before reading.
                                        if (!medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL) &&
                                            !medium.tymed.HasFlag(TYMED.TYMED_ISTREAM))
                                        {
                                            throw new ApplicationException("Unknown storage medium.");
                                        }

                                        // GetTempFileName creates an empty file, which is why
                                        // FileMode.Open is used. The content is spooled here so
                                        // its real length is known before the put and the upload
                                        // reads from a seekable file.
                                        var stream = new FileStream(Path.GetTempFileName(), FileMode.Open,
                                            FileAccess.ReadWrite, FileShare.Read);

                                        // The bytes are read through an IStream obtained from the
                                        // medium.
                                        IStream stm = DragDropHelper.GetStream(medium);

                                        try
                                        {
                                            // This is a 64 KiB buffer. pcbRead is an unmanaged int
                                            // that receives the number of bytes each IStream.Read
                                            // returns.
                                            var bytes = new byte[64 * 1024];
                                            System.IntPtr pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                                            try
                                            {
                                                int count;

                                                // Reading continues only while a read fills the
                                                // whole buffer. For example, a 150 KiB file reads
                                                // 64, 64 and then 22 KiB, and the short third read
                                                // ends the loop.
                                                do
                                                {
                                                    stm.Read(bytes, bytes.Length, pcbRead);

                                                    count = Marshal.ReadInt32(pcbRead);

                                                    // In a do-while, continue jumps to the condition. A
                                                    // count of zero or less is below the buffer length,
                                                    // so the loop ends.
                                                    if (count <= 0)
                                                    {
                                                        continue;
                                                    }

                                                    await stream.WriteAsync(bytes, 0, count);
                                                } while (count >= bytes.Length);
                                            }
                                            finally
                                            {
                                                // Free the memory allocated to pcbRead
                                                Marshal.FreeCoTaskMem(pcbRead);
                                            }

                                            // The file is flushed and rewound so that Length is
                                            // final and the upload reads from the first byte.
                                            await stream.FlushAsync();

                                            stream.Position = 0;

                                            // The descriptor size can differ from the bytes
                                            // actually received. The difference is added to the
                                            // shared total so the percentage stays correct. For
                                            // example, a descriptor size of 0 with 4096 bytes
                                            // received adds 4096.
                                            if (item.Size != stream.Length)
                                            {
                                                Interlocked.Add(ref totalBytes, stream.Length - item.Size);
                                            }

                                            targetObj.Properties.Length = stream.Length;

                                            // Upload progress for this item goes into its own
                                            // ParallelState slot.
                                            await
                                                targetObj.PutAsync(stream,
                                                    (bytesUploaded =>
                                                        parallel.SetProgress(idx, bytesUploaded)));

                                            Interlocked.Increment(ref itemsSoFar);

                                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated,
                                                new ObjectItem(targetObj));

                                            // Returning here skips the counting at the end of the
                                            // lambda. The finally blocks still release the stream,
                                            // delete the temp file and free the medium.
                                            return;
                                        }
                                        finally
                                        {
                                            if (stm != null)
                                            {
                                                Marshal.ReleaseComObject(stm);
                                            }

                                            // The file is closed before it is deleted because it
                                            // was opened for this item's exclusive writing.
                                            stream.Close();

                                            FileHelper.Delete(stream.Name);
                                        }
                                    }
                                    finally
                                    {
                                        // The storage medium is released whether or not the copy
                                        // and upload succeeded.
                                        DragDropHelper.ReleaseStgMedium(ref medium);
                                    }
                                }
                                catch (Exception exc)
                                {
                                    Log.Exception(exc);

                                    // A cancellation-type failure cancels every item and rethrows
                                    // as OperationCanceledException, so no error prompt is shown
                                    // for it.
                                    if (ExceptionHelper.IsCanceled(exc))
                                    {
                                        token.Cancel();
                                        token.Token.ThrowIfCancellationRequested();
                                    }

                                    // With more than one item, the user chooses whether to go on.
                                    // Yes moves to the next item and No cancels all. A single item
                                    // rethrows, so the outer catch reports the error.
                                    if (items.Length > 1)
                                    {
                                        lock (context)
                                        {
                                            context.Send(_ =>
                                            {
                                                // Another item may already have cancelled the
                                                // operation, so no second prompt is shown.
                                                if (token.IsCancellationRequested)
                                                {
                                                    return;
                                                }

                                                // The timer is suspended while the prompt is open,
                                                // so the time-remaining estimate leaves out the
                                                // wait.
                                                dialog.Mode = OperationMode.ErrorsHalted;
                                                dialog.SuspendTimer();

                                                if (
                                                    TaskDialogMessageBox.Show(
                                                        dialog.Handle,
                                                        string.Format(Error.Continue,
                                                            ExceptionHelper.GetExceptionMessage(exc),
                                                            targetObj.Path), Resources.CloudXplorer,
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Error) !=
                                                    DialogResult.Yes)
                                                {
                                                    token.Cancel();
                                                }

                                                dialog.ResumeTimer();

                                                dialog.Mode = OperationMode.Run;
                                            }, null);

                                            token.Token.ThrowIfCancellationRequested();
                                        }
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }

                                // Reached only after a failure the user chose to continue past,
                                // because success and skip return earlier. The failed item is
                                // counted as done with its descriptor size.
                                Interlocked.Increment(ref itemsSoFar);
                                parallel.SetProgress(idx, item.Size);
                            }
                        }, token.Token);
                }, token.Token);
            }
            catch (Exception e)
            {
                // Errors that arrive after a cancellation, including the cancellation itself, end
                // the operation without a message.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(e),
                        Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Ends the shell's asynchronous drag operation with the Copy effect, on every
                // outcome.
                IAsyncOperation async = DragDropHelper.GetAsync(dataObj);

                if (async != null)
                {
                    async.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                }

                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Uploads local files and folders into target. Object names are each path relative to the
        /// directory of items[0]. Compress gzips each file in memory and marks it gzip-encoded.
        /// ForceOverwrite skips the existence check. Without Asynchronous, the calling thread stays
        /// inside this method pumping messages until the upload task ends.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior,
            object state)
        {
            bool compress = behavior.HasFlag(UploadBehavior.Compress);
            bool forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);
            var context = SynchronizationContext.Current;
            // In asynchronous mode there is no event, and the method simply awaits the task.
            var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Uploading,
                Mode = OperationMode.Preflight,
                TargetPath =
                    string.Format("{0}:{1}", target.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = Path.GetDirectoryName(items[0])
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                Task task = Task.Run(async () =>
                {
                    var skipAll = false;
                    var overwriteAll = forceOverwrite;

                    long itemsSoFar = 0;

                    context.Send(_ =>
                    {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;
                        dialog.TotalCount = (ulong)items.Length;
                        // TotalCount counts every path, directories included. TotalSize sums only
                        // the paths that File.Exists reports as files.
                        dialog.TotalSize = (ulong)items.Where(File.Exists).Sum(x => new FileInfo(x).Length);
                    }, null);

                    token.Token.ThrowIfCancellationRequested();

                    // For other account types, the dialog shows the target's absolute path from
                    // that account's manager. For Google Storage the prefix is empty, so only the
                    // target name and the object name are shown.
                    string path = target.StorageAccount.Type != StorageAccountType.GoogleStorage
                                      ? IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)
                                      : string.Empty;

                    // Unlike the data-object overload, this callback only updates Size and checks
                    // for cancel. The percentage is recomputed when each item starts.
                    Func<long, bool> callback = completed =>
                    {
                        context.Send(_ =>
                        {
                            dialog.Size = (ulong)completed;

                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        return token.IsCancellationRequested;
                    };

                    var parallel = new ParallelState(items.Length, callback);

                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length),
                        TaskHelper.UploadDop, async idx =>
                        {
                            // A directory becomes a folder at its relative path and is shown with
                            // the Folder image. It is not counted in itemsSoFar or in
                            // ParallelState.
                            if (Directory.Exists(items[idx]))
                            {
                                GsFolder folder =
                                    ObjectHelper.GetTargetFolder(target,
                                        items[idx].Substring(dialog.SourcePath.Length).Trim('\\'));

                                context.Send(_ =>
                                {
                                    dialog.Item = new System.Windows.Forms.ListViewItem
                                    {
                                        ImageKey = "Folder",
                                        Text = folder.Prefix
                                    };

                                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
                            }
                            else
                            {
                                GsObject targetObj =
                                    ObjectHelper.GetTargetObject(target,
                                        FileHelper.AdjustObjectName(
                                            items[idx].Substring(dialog.SourcePath.Length).Trim('\\')));

                                context.Send(_ =>
                                {
                                    // The list row shows the file name and its directory relative
                                    // to SourcePath. For example, C:\data\sub\a.txt under C:\data
                                    // shows a.txt with sub.
                                    dialog.Item = new System.Windows.Forms.ListViewItem
                                        {
                                            Text = Path.GetFileName(items[idx]),
                                            SubItems =
                                                {
                                                    Path.GetDirectoryName(Path.GetFullPath(items[idx]))
                                                        .Substring(
                                                            dialog.SourcePath.TrimEnd(Path.DirectorySeparatorChar)
                                                                .Length).TrimStart(Path.DirectorySeparatorChar),
                                                    "0"
                                                }
                                        };

                                    dialog.TargetPath = $"{target.Name}:{path}{targetObj.Name}";
                                    // Math.Max keeps the divisor at least 1, so a total size of 0
                                    // gives a Value of 0 instead of a division by zero.
                                    dialog.Value = ((ulong)parallel.TotalBytes * 100) / Math.Max(1UL, dialog.TotalSize);
                                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                token.Token.ThrowIfCancellationRequested();

                                // Overwrite content / check if to skip
                                if (!overwriteAll && await targetObj.ExistsAsync())
                                {
                                    // This is local to the current item. The synchronous Send
                                    // delegate sets it, and the check after the lock reads it.
                                    bool skip = false;

                                    if (!skipAll)
                                    {
                                        // This serializes the overwrite prompts across parallel
                                        // items. The flags are checked again inside because
                                        // another prompt may have answered for all, or cancelled,
                                        // while this item waited.
                                        lock (context)
                                        {
                                            context.Send(_ =>
                                            {
                                                if (token.IsCancellationRequested || overwriteAll || skipAll)
                                                {
                                                    return;
                                                }

                                                bool applyToAll;

                                                // Cancel stops every item and Ignore skips this
                                                // object. Any other result leaves skip false, so the
                                                // object is overwritten.
                                                switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle,
                                                    targetObj.Name, out applyToAll))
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

                                    // A skipped file is counted as done and reports its length on
                                    // disk as its progress.
                                    if (skip || skipAll)
                                    {
                                        Interlocked.Increment(ref itemsSoFar);

                                        if (parallel.SetProgress(idx, new FileInfo(items[idx]).Length))
                                        {
                                            token.Cancel();
                                        }

                                        return;
                                    }
                                }

                                if (string.IsNullOrEmpty(targetObj.Properties.ContentType))
                                {
                                    targetObj.Properties.ContentType =
                                        ContentTypeManager.GetContentType(targetObj.Name);
                                }

                                if (string.IsNullOrEmpty(targetObj.Properties.CacheControl))
                                {
                                    targetObj.Properties.CacheControl =
                                        CacheControlManager.GetCacheControl(targetObj.Name);
                                }

                                // A gzip-encoded object is decompressed again by DownloadBlobAsync
                                // below when it is downloaded.
                                if (compress)
                                {
                                    targetObj.Properties.ContentEncoding = "gzip";
                                }

                                try
                                {
                                    using (Stream inputStream = File.OpenRead(items[idx]))
                                    {
                                        if (compress)
                                        {
                                            // The file is read from its start through the
                                            // compressor into memory; the upload reads the gzip
                                            // bytes from there, rewound.
                                            inputStream.Position = 0;

                                            using (var stream = new MemoryStream())
                                            {
                                                // leaveOpen keeps the memory stream usable. The gzip
                                                // trailer is written only when the GZipStream is
                                                // disposed, so this inner using must end before the
                                                // stream is rewound and uploaded.
                                                using (var gzip = new GZipStream(stream, CompressionMode.Compress, true))
                                                {
                                                    await inputStream.CopyToAsync(gzip);
                                                }

                                                stream.Position = 0;

                                                await
                                                    targetObj.PutAsync(stream,
                                                        bytesUploaded => parallel.SetProgress(idx, bytesUploaded));
                                            }
                                        }
                                        else
                                        {
                                            // Without compression, the file stream is uploaded
                                            // directly, and the using block closes it afterwards.
                                            await
                                                targetObj.PutAsync(inputStream,
                                                    bytesUploaded => parallel.SetProgress(idx, bytesUploaded));
                                        }
                                    }

                                    Interlocked.Increment(ref itemsSoFar);

                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated,
                                        new ObjectItem(targetObj));
                                }
                                catch (Exception exc)
                                {
                                    Log.Exception(exc);

                                    // A cancellation-type failure cancels every item and rethrows,
                                    // skipping the continue prompt.
                                    if (ExceptionHelper.IsCanceled(exc))
                                    {
                                        token.Cancel();
                                        token.Token.ThrowIfCancellationRequested();
                                    }

                                    // With several items, the user may continue past a failure. A
                                    // single item rethrows to the outer catch, which shows the
                                    // error.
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

                                                dialog.Mode = OperationMode.ErrorsHalted;
                                                dialog.SuspendTimer();

                                                if (
                                                    TaskDialogMessageBox.Show(
                                                        dialog.Handle,
                                                        string.Format(Error.Continue,
                                                            ExceptionHelper.GetExceptionMessage(exc),
                                                            targetObj.Path), Resources.CloudXplorer,
                                                        MessageBoxButtons.YesNo, MessageBoxIcon.Warning) !=
                                                    DialogResult.Yes)
                                                {
                                                    token.Cancel();
                                                }

                                                dialog.ResumeTimer();

                                                dialog.Mode = OperationMode.Run;
                                            }, null);

                                            token.Token.ThrowIfCancellationRequested();
                                        }
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }

                                // Records the file's full length in this item's slot. This runs
                                // after a successful upload and after a failure the user chose to
                                // continue past.
                                Interlocked.Increment(ref itemsSoFar);
                                parallel.SetProgress(idx, new FileInfo(items[idx]).Length);
                            }
                        }, token.Token);
                }, token.Token);

                if (@event != null)
                {
                    // Nothing sets the event but the end of the upload task.
                    var done = @event;
                    // The continuation signals the event however the task ends. The returned task
                    // is discarded on purpose.
                    var _ = task.ContinueWith(t => done.Set());
                    // WaitAny returns WaitHandle.WaitTimeout (258) when 250 ms pass. While
                    // waiting, DoEvents processes the messages that the worker's context.Send
                    // calls need, so dialog updates and prompts can still run.
                    while (WaitHandle.WaitAny(new WaitHandle[] { @event }, TimeSpan.FromMilliseconds(250)) == 258)
                    {
                        Application.DoEvents();
                    }

                    // The event is disposed once it has been signalled. Awaiting the finished task
                    // rethrows any upload failure into the catch below.
                    @event.Dispose();
                    @event = null;
                    await task;
                }
                else
                {
                    await task;
                }
            }
            catch (Exception e)
            {
                // Errors that follow a cancellation are not reported.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(e),
                        Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes"),]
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

            // The byte count is ignored. A null callback never asks the download to stop.
            Func<long, bool> wrappedCallback = _ => callback != null && callback();

            if (item is IMountItem)
            {
                using (var wrapper = new ProgressAwareStream(stream, wrappedCallback))
                {
                    await ((IMountItem)item).DownloadAsync(wrapper);
                }
            }
            else
            {
                GsObject obj = ((ObjectItem)item).Object;

                // The comparison ignores case, so GZIP is decompressed too. The compressed bytes
                // go to a temp file first, so progress reports count compressed bytes and the
                // caller's stream receives the decompressed content.
                if ("gzip".Equals(obj.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                {
                    string tempFileName = Path.GetTempFileName();

                    try
                    {
                        using (var tempStream = new FileStream(tempFileName, FileMode.Open, FileAccess.ReadWrite,
                                                               FileShare.Read))
                        {
                            await obj.GetAsync(tempStream, wrappedCallback);

                            // The temp file is rewound so decompression starts at the gzip header.
                            tempStream.Seek(0, SeekOrigin.Begin);

                            using (var gzip = new GZipStream(tempStream, CompressionMode.Decompress))
                            {
                                await gzip.CopyToAsync(stream);
                            }
                        }
                    }
                    finally
                    {
                        // The temp file is deleted even when the download or the decompression
                        // fails.
                        FileHelper.Delete(tempFileName);
                    }
                }
                else
                {
                    await obj.GetAsync(stream, wrappedCallback);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target,
            DownloadBehavior behavior, object state)
        {
            var context = SynchronizationContext.Current;
            // Relative paths for every discovered blob are computed from this parent of the first
            // item.
            ICloudItem source = items[0].GetParent();

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Moving,
                Mode = OperationMode.Preflight,
                SourcePath =
                    string.Format("{0}:{1}", source.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                TargetPath = target
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // The handle is read here, on the dialog's thread, before the work moves to the thread
            // pool.
            HandleRef handleRef = dialog.HandleRef;

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                {
                    // Folders are expanded into their objects; each lands under the target folder
                    // at its path relative to the source (a single object may name the file).
                    var files = await DiscoverAsync(handleRef, items, ListBehavior.SkipPlaceholders, token.Token, (count, size) => context.Send(_ =>
                    {
                        // Discovery reports counts and sizes in steps, which are added to the
                        // dialog's totals as they arrive.
                        dialog.TotalCount += count;
                        dialog.TotalSize += size;
                    }, null));

                    context.Send(_ =>
                    {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                    }, null);

                    // Only blob items are written. Blobs are downloaded one at a time, in
                    // discovery order.
                    foreach (var blobItem in files.OfType<ICloudBlobItem>())
                    {
                        // For example, a target of D:\out and a relative name docs/a.txt give
                        // D:\out\docs\a.txt. A name that resolves outside the target makes
                        // CombineWithinFolder throw, which ends the whole download.
                        var file = Directory.Exists(target)
                            ? CombineWithinFolder(target, GetRelativePath(blobItem, source).Replace('/', Path.DirectorySeparatorChar))
                            : target;

                        context.Send(_ => dialog.ItemPath = file, null);
                        // Missing parent folders are created. FileMode.Create replaces an existing
                        // file without a prompt.
                        Directory.CreateDirectory(Path.GetDirectoryName(file));

                        using (var stream = new FileStream(file, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            await DownloadBlobAsync(blobItem, stream, () => dialog.IsCancelled);
                        }

                        context.Send(_ =>
                        {
                            dialog.Count += 1;
                            // A blob with no known size adds 0 to the progress size.
                            dialog.Size += (ulong)blobItem.Size.GetValueOrDefault();
                            if (dialog.IsCancelled) token.Cancel();
                        }, null);
                        // Cancellation is checked after each file, so a cancel pressed in the
                        // dialog also stops the files that remain.
                        token.Token.ThrowIfCancellationRequested();
                    }

                    token.Token.ThrowIfCancellationRequested();
                }, token.Token);
            }
            catch (Exception e)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(e),
                        Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Returns false for any exception, including cancellation. The finally block still
                // closes the dialog.
                return false;
            }
            finally
            {
                token.Dispose();

                dialog.CloseDialog();
                dialog.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Returns Path.Combine(folder, relative) only when its full path is the folder itself or
        /// lies inside it, comparing without case. An empty folder is treated as the current
        /// directory.
        /// </summary>
        private static string CombineWithinFolder(string folder, string relative)
        {
            string combined = Path.Combine(folder, relative);
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(combined)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Appending the separator stops a sibling like D:\outside from matching the root
            // D:\out. A relative name of ..\x resolves to D:\x and is rejected.
            if (!full.Equals(root, StringComparison.OrdinalIgnoreCase) &&
                !full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                // A rooted relative name replaces folder in Path.Combine, so it also ends up here
                // unless it points inside the folder.
                throw new ApplicationException("Object name resolves outside the target folder.");
            }

            return combined;
        }

        #endregion
    }
}
