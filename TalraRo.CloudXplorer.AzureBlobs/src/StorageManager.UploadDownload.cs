/*
 * Moves data between the local machine and blob storage, each transfer behind a progress dialog.
 * DownloadAsync hands selected cloud items to _DownloadAsync. One UploadAsync overload copies
 * shell drag-and-drop file contents through temporary files into block blobs. The other uploads
 * local paths, zipping folders or walking them file by file, and UploadBlobAsync routes a single
 * file into it. Every operation runs its work on a pool task with bounded parallelism, marshals
 * dialog updates to the captured SynchronizationContext with Send, and shares one
 * CancellationTokenSource that the dialog, user answers and errors can all trip.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.WindowsAzure;

using TalraRo.CloudXplorer.AzureBlobs.Properties;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    public partial class StorageManager : IStorageManager
    {
        /// <summary>
        /// Returns true once every item has been handed to _DownloadAsync, and false if any
        /// exception escapes, cancellation included. The items array must be non-empty because its
        /// first element is read at once.
        /// </summary>
        public async Task<bool> DownloadAsync(
            HandleRef owner,
            ICloudItem[] items,
            string target,
            DownloadBehavior behavior,
            object state)
        {
            // Captured on the calling thread before any await so the worker task can run dialog
            // updates back on it with Send. A caller with no current context leaves this null, and
            // every Send call below depends on it.
            var context = SynchronizationContext.Current;

            // The first item's parent stands for the source of the whole selection. It feeds the
            // source label and the fallback size total.
            var source = items[0].GetParent();

            // The source label has the form "account:path", with Resources.Root when the parent is
            // the account itself. The manager is resolved by account type so the path is formatted
            // the way that storage type formats it.
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Moving,
                Mode = OperationMode.Preflight,
                SourcePath = string.Format(
                    "{0}:{1}",
                    source.StorageAccount.AccountInfo,
                    source is AccountItem ? Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                TargetPath = target
            };

            // The timer is reset before the dialog is shown so elapsed and remaining times count
            // from when it appears.
            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            HandleRef handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();

            try
            {
                // The whole transfer runs on a pool thread. The token is passed in so a cancel
                // made before the task starts skips it entirely.
                await Task.Run(
                    async () =>
                    {
                        long itemsSoFar = 0;
                        // A compare-exchange of 0 with 0 acts as an atomic read of the shared byte
                        // total. It only writes when the value is already 0, so the value never
                        // changes.
                        long totalBytes = Interlocked.CompareExchange(ref _totalBytes, 0, 0);;

                        int index = 0;

                        // Send blocks until the UI thread has run the delegate, so the count and
                        // total size are in place before any item starts.
                        context.Send(_ =>
                        {
                            dialog.Mode = OperationMode.Run;

                            itemsSoFar = ItemsSoFar(items, dialog, token);

                            dialog.ShowsTimeRemaining = true;

                            // Value is a percentage out of TotalValue, which is set to 100.
                            dialog.Value = 0;
                            dialog.TotalValue = 100U;

                            if (totalBytes > 0)
                            {
                                dialog.TotalSize = (ulong)totalBytes;
                            }
                            else
                            {
                                // With no tracked byte total, the dialog's total size comes from
                                // summing the blob sizes of the selection.
                                dialog.TotalSize = (ulong)AccountStatisticsHelper.GetBlobItemsSize(items.Length > 0 ? items : source.GetItems());
                            }
                        }, null);

                        // One progress slot per item. The callback receives a byte count,
                        // refreshes the dialog on the UI thread, and returns whether cancellation
                        // has been requested so the caller can stop.
                        var parallel = new ParallelState(
                            items.Length,
                            downloaded =>
                            {
                                context.Send(_ =>
                                {
                                    dialog.Size = (ulong)downloaded;
                                    dialog.Count = (ulong)itemsSoFar;
                                    // index is shared by all parallel workers, so the dialog shows
                                    // whichever item most recently started rather than the one
                                    // reporting.
                                    dialog.Item = items[index];

                                    if (totalBytes > 0)
                                    {
                                        // The multiply comes before the divide so integer division
                                        // keeps precision. For example, 250 of 1000 bytes gives
                                        // 25000 / 1000 = 25 percent.
                                        dialog.Value = (ulong)((downloaded * 100) / totalBytes);
                                    }

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                return token.IsCancellationRequested;
                            });

                        // TaskHelper.DownloadDop bounds how many downloads run at once. The token
                        // stops new items from being scheduled.
                        await ParallelHelper.ForEachAsync(
                           items,
                           TaskHelper.DownloadDop,
                           async item =>
                           {
                               // Finds the item's position by reference so its progress lands in
                               // the matching ParallelState slot. Each lookup is a linear scan,
                               // and a repeated reference always maps to its first position.
                               for (int idx = 0; idx < items.Length; idx++)
                               {
                                   if (ReferenceEquals(items[idx], item))
                                   {
                                       index = idx;

                                       break;
                                   }
                               }

                               // Refreshes the count and polls the dialog's cancel button before
                               // each item starts.
                               context.Send(_ =>
                               {
                                   itemsSoFar = ItemsSoFar(items, dialog, token);

                                   dialog.Count = (ulong)itemsSoFar;

                                   if (dialog.IsCancelled)
                                   {
                                       token.Cancel();
                                   }
                               }, null);

                               // Throws OperationCanceledException out of this item, which ends
                               // the ForEach and reaches the outer catch without an error message.
                               token.Token.ThrowIfCancellationRequested();

                               try
                               {
                                   // The callbacks handle four things: on a retry they undo bytes
                                   // already counted, they add increments to the shared
                                   // _bytesCompleted, they report this item's bytes to its slot,
                                   // and they show the blob being written. The third argument is
                                   // whether the dialog already shows an item.
                                   await _DownloadAsync(
                                       item,
                                       target,
                                       dialog.Item != null,
                                       behavior,
                                       retry =>
                                       {
                                           if (retry)
                                           {
                                               // Subtracts the sum ParallelState currently holds,
                                               // so bytes reported before the retry are not counted
                                               // twice. For example, 4096 reported bytes take
                                               // _bytesCompleted down by 4096 before the retried
                                               // transfer adds again.
                                               Interlocked.Add(ref _bytesCompleted, -parallel.TotalBytes);
                                           }
                                       },
                                       bytesCompleted =>
                                           Interlocked.Add(ref _bytesCompleted, bytesCompleted),
                                       bytesCompleted =>
                                           parallel.SetProgress(index, bytesCompleted),
                                       blob =>
                                       {
                                           context.Send(_ =>
                                           {
                                               dialog.Item = AzureCloudBlob.CreateShellItem(blob);
                                           }, null);
                                       });
                               }
                               catch (Exception exc)
                               {
                                   Log.Exception(exc);

                                   // A cancellation error trips the shared token and rethrows as
                                   // cancellation. The outer catch then sees the token set and
                                   // shows no message.
                                   if (exc.IsCanceled())
                                   {
                                       token.Cancel();

                                       token.Token.ThrowIfCancellationRequested();
                                   }

                                   // With several items the user chooses whether to go on. The
                                   // lock serializes these prompts between parallel workers so
                                   // only one question is open at a time.
                                   if (items.Length > 1)
                                   {
                                       lock (context)
                                       {
                                           context.Send(_ =>
                                           {
                                               // An earlier prompt, or the dialog's cancel button,
                                               // may already have stopped the operation. In that
                                               // case no further question is asked.
                                               if (token.IsCancellationRequested)
                                               {
                                                   return;
                                               }

                                               // The dialog shows a halted state and its timer
                                               // pauses while the question is open, so time spent
                                               // waiting on the user is not counted against the
                                               // remaining-time estimate.
                                               dialog.Mode = OperationMode.ErrorsHalted;

                                               dialog.SuspendTimer();

                                               // Any answer other than Yes cancels the whole
                                               // operation.
                                               if (TaskDialogMessageBox.Show(
                                                   dialog.Handle,
                                                   string.Format(Error.Continue, exc.GetExceptionMessage(), GetPath(item)),
                                                   Resources.CloudXplorer,
                                                   MessageBoxButtons.YesNo,
                                                   MessageBoxIcon.Error) != DialogResult.Yes)
                                               {
                                                   token.Cancel();
                                               }

                                               dialog.ResumeTimer();

                                               dialog.Mode = OperationMode.Run;
                                           }, null);
                                       }

                                       // When the user continues, this item's exception is dropped
                                       // here and the loop moves on. After a No, the cancellation
                                       // thrown here ends the loop.
                                       token.Token.ThrowIfCancellationRequested();
                                   }
                                   else
                                   {
                                       // With a single item, the original exception goes to the
                                       // outer catch, which shows it in a message box.
                                       throw;
                                   }
                               }
                           },
                           token.Token);
                    },
                    token.Token);

                return true;
            }
            catch (Exception exc)
            {
                // A message is shown only for failures that were not caused by cancellation. A
                // cancel still returns false.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;

                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        exc.GetExceptionMessage(),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }

                return false;
            }
            finally
            {
                // Runs in every outcome: the token is disposed and the dialog closed and disposed
                // once the worker has finished or failed.
                token.Dispose();
                token = null;

                dialog.CloseDialog();
                dialog.Dispose();
                dialog = null;
            }
        }

        /// <summary>
        /// Uploads files dropped from the shell. Each FileDescriptor's contents are fetched from
        /// the data object by its index and uploaded as a block blob under target. forceOverwrite
        /// starts false, so existing blobs lead to a prompt.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, System.Windows.Forms.IDataObject dataObj, FileDescriptor[] items, ICloudItem target)
        {
            bool forceOverwrite = false;

            // The cast throws InvalidCastException unless the Windows Forms data object also
            // implements the COM IDataObject interface.
            var comDataObj = (System.Runtime.InteropServices.ComTypes.IDataObject)dataObj;

            var context = SynchronizationContext.Current;

            // The drag source is used for the dialog's first item and to build a shell item for
            // each file as it uploads.
            var source = DragDropHelper.GetOperationSource(comDataObj);

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Copying,
                Mode = OperationMode.Preflight,
                TargetPath = $"{target.StorageAccount.AccountInfo}:{IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)}",
                Item = source
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(
                    async () =>
                    {
                        // These flags are shared by every parallel worker. skipAll and
                        // overwriteAll make a prompt answer apply to later files.
                        // snapshotOverwrite keeps the last answer's choice until another prompt
                        // changes it.
                        bool skipAll = false;
                        bool overwriteAll = forceOverwrite;
                        bool snapshotOverwrite = false;

                        long itemsSoFar = 0;

                        // Only files count toward the byte total, since directories carry no
                        // contents. The total can change later when a file's real length differs
                        // from its descriptor.
                        long totalBytes = items.Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory)).Sum(x => x.Size);

                        context.Send(_ =>
                        {
                            dialog.Mode = OperationMode.Run;

                            dialog.ShowsTimeRemaining = true;

                            dialog.TotalValue = 100U;
                            dialog.TotalCount = (ulong)items.Count(x => !x.FileAttributes.HasFlag(FileAttributes.Directory));
                            dialog.TotalSize = (ulong)totalBytes;
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Reports completed bytes as a percentage of a total that workers may
                        // adjust, so the total is re-read atomically. For example, 300 of 1200
                        // bytes shows 25 percent. The callback returns whether cancellation has
                        // been requested.
                        Func<long, bool> progress = completed =>
                        {
                            context.Send(_ =>
                            {
                                long value = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                                if (value > 0)
                                {
                                    dialog.TotalSize = (ulong)value;
                                    // completed * 100 is computed in long and then converted, so
                                    // the percentage uses integer division.
                                    dialog.Value = (ulong)(completed * 100) / (ulong)value;
                                }

                                dialog.Size = (ulong)completed;
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            return token.IsCancellationRequested;
                        };

                        // One slot per descriptor, including directories, which never report
                        // progress.
                        var parallel = new ParallelState(items.Length, progress);

                        // Iterates indices rather than descriptors because the index is also the
                        // lindex that selects this file's contents in the data object.
                        await ParallelHelper.ForEachAsync(
                            Enumerable.Range(0, items.Length),
                            TaskHelper.UploadDop,
                            async idx =>
                            {
                                var item = items[idx];

                                // Directories

                                if (item.FileAttributes.HasFlag(FileAttributes.Directory))
                                {
                                    // A directory only gets its folder entry and a change
                                    // notification. Returning here skips the count and progress at
                                    // the end of this delegate.
                                    Folder fi = BlobHelper.GetTargetFolder(target, item.FileName);

                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(fi));

                                    return;
                                }

                                // File items

                                {
                                    // The descriptor's relative name becomes the blob name under
                                    // target, always as a block blob.
                                    Blob targetBlob = BlobHelper.GetTargetBlob(target, FileHelper.FileNameToBlobName(item.FileName), BlobType.BlockBlob);

                                    // Shows the current file and its target path, refreshes the
                                    // percentage from all slots, and polls the cancel button, all
                                    // on the UI thread.
                                    context.Send(_ =>
                                    {
                                        dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(source, item.FileName);

                                        dialog.TargetPath = string.Format("{0}:{1}", target.Name, GetRelativePath(new BlobItem(targetBlob), target));

                                        long value = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                                        if (value > 0)
                                        {
                                            dialog.TotalSize = (ulong)value;
                                            dialog.Value = (ulong)(parallel.TotalBytes * 100) / (ulong)value;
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
                                        // Existence is checked only while overwrite-all is off.
                                        // Once it is set, later files overwrite without a check.
                                        if (!overwriteAll)
                                        {
                                            if (await targetBlob.ExistsAsync())
                                            {
                                                bool skip = false;

                                                if (!skipAll)
                                                {
                                                    // The lock serializes prompts between workers.
                                                    // Inside, the flags are read again because another
                                                    // worker's answer may have set skipAll or
                                                    // overwriteAll while this one waited. An
                                                    // overwrite-all set that way leaves skip false, so
                                                    // this file is overwritten.
                                                    lock (context)
                                                    {
                                                        context.Send(_ =>
                                                        {
                                                            if (token.IsCancellationRequested || skipAll || overwriteAll)
                                                            {
                                                                return;
                                                            }

                                                            bool canAll;

                                                            // The dialog results map as follows: Cancel stops
                                                            // everything, Ignore skips this file, Retry
                                                            // overwrites after taking a snapshot, and OK
                                                            // overwrites plainly. canAll reports whether the
                                                            // user asked for the choice to apply to all.
                                                            switch (TaskDialogHelper.RequestOverwriteBlob(dialog.Handle, targetBlob.Name, false, out canAll))
                                                            {
                                                                case DialogResult.Cancel:
                                                                    {
                                                                        token.Cancel();
                                                                    }
                                                                    break;
                                                                case DialogResult.Ignore:
                                                                    {
                                                                        skip = true;
                                                                        snapshotOverwrite = false;
                                                                    }
                                                                    break;
                                                                case DialogResult.Retry:
                                                                    {
                                                                        snapshotOverwrite = true;
                                                                    }
                                                                    break;
                                                                case DialogResult.OK:
                                                                    {
                                                                        snapshotOverwrite = false;
                                                                    }
                                                                    break;
                                                            }

                                                            // For example, Ignore with canAll gives skipAll true
                                                            // and overwriteAll false, and OK with canAll gives
                                                            // the reverse. Without canAll, both flags are reset
                                                            // to false.
                                                            skipAll = skip && canAll;
                                                            overwriteAll = !skip && canAll;
                                                        }, null);
                                                    }

                                                    token.Token.ThrowIfCancellationRequested();
                                                }

                                                // A skipped file counts as done at its full
                                                // descriptor size so the percentage still reaches
                                                // 100. SetProgress returning true cancels the
                                                // operation.
                                                if (skip || skipAll)
                                                {
                                                    Interlocked.Increment(ref itemsSoFar);

                                                    if (parallel.SetProgress(idx, item.Size))
                                                    {
                                                        token.Cancel();
                                                    }

                                                    return;
                                                }
                                            }
                                        }

                                        // Properties are set on the blob object before its
                                        // contents are put, so the upload carries them.
                                        ApplyDefaultAttributes(targetBlob);

                                        // A failed snapshot is only logged; the overwrite goes
                                        // ahead without it.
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

                                        // Requests the FileContents format for the file at
                                        // position idx, accepting either a global memory handle or
                                        // a stream.
                                        var format = new FORMATETC
                                            {
                                                cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                                                dwAspect = DVASPECT.DVASPECT_CONTENT,
                                                lindex = idx,
                                                tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                                            };

                                        STGMEDIUM medium;

                                        // The COM GetData call throws on a failing result. That
                                        // lands in this file's catch below like any other upload
                                        // error.
                                        comDataObj.GetData(ref format, out medium);

                                        try
                                        {
                                            // A medium of neither requested type is rejected
                                            // before any read.
                                            if (!medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL) && !medium.tymed.HasFlag(TYMED.TYMED_ISTREAM))
                                            {
                                                throw new ApplicationException("Unknown storage medium.");
                                            }

                                            // GetTempFileName creates an empty file.
                                            // FileShare.Read lets the upload below open the same
                                            // file by name while this stream still holds it.
                                            var stream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.Read);

                                            var stm = DragDropHelper.GetStream(medium);

                                            try
                                            {
                                                var buffer = new byte[64 * 1024];

                                                // Unmanaged space for the bytes-read count that the
                                                // stream Read call writes. It is freed in the
                                                // finally block right after the loop.
                                                IntPtr pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                                                try
                                                {
                                                    int bytesRead;

                                                    // Reading goes on while each read fills the whole 64
                                                    // KiB buffer and stops after the first short read.
                                                    // For example, 150 KiB reads as 64, 64, then 22 KiB.
                                                    // Exactly 128 KiB reads 64, 64, then 0 bytes, and
                                                    // the empty read writes nothing.
                                                    do
                                                    {
                                                        stm.Read(buffer, buffer.Length, pcbRead);

                                                        bytesRead = Marshal.ReadInt32(pcbRead);

                                                        if (bytesRead > 0)
                                                        {
                                                            await stream.WriteAsync(buffer, 0, bytesRead);
                                                        }
                                                    } while (bytesRead >= buffer.Length);
                                                }
                                                finally
                                                {
                                                    Marshal.FreeCoTaskMem(pcbRead);
                                                }

                                                // Flushes so the file holds every byte before it is
                                                // uploaded by name, and so the Length read next is
                                                // final.
                                                await stream.FlushAsync();

                                                stream.Position = 0;

                                                // The descriptor size may differ from what was
                                                // actually read, so the shared total is corrected by
                                                // the difference. For example, a descriptor of 0
                                                // with 5000 bytes read raises the total by 5000.
                                                if (item.Size != stream.Length)
                                                {
                                                    Interlocked.Add(ref totalBytes, stream.Length - item.Size);
                                                }

                                                // Uploads from the temporary file's path and reports
                                                // progress into this file's slot.
                                                await targetBlob.PutAsync(
                                                    stream.Name,
                                                    stream.Length,
                                                    false,
                                                    bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                                                // A successful file is counted and announced.
                                                // Returning here skips the count at the end of the
                                                // delegate so the file is not counted twice.
                                                Interlocked.Increment(ref itemsSoFar);

                                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(targetBlob));

                                                return;
                                            }
                                            finally
                                            {
                                                // In every outcome the COM stream is released, then
                                                // the temporary file is closed and deleted.
                                                if (stm != null)
                                                {
                                                    Marshal.ReleaseComObject(stm);
                                                }

                                                stream.Close();

                                                FileHelper.Delete(stream.Name);
                                            }
                                        }
                                        finally
                                        {
                                            // The storage medium from GetData is released after
                                            // the stream taken from it.
                                            DragDropHelper.ReleaseStgMedium(ref medium);
                                        }
                                    }
                                    catch (Exception exc)
                                    {
                                        Log.Exception(exc);

                                        // A cancellation error trips the shared token and rethrows
                                        // as cancellation, so no error message follows.
                                        if (exc.IsCanceled())
                                        {
                                            token.Cancel();

                                            token.Token.ThrowIfCancellationRequested();
                                        }

                                        // With several files the user chooses whether to continue.
                                        // The lock keeps one prompt open at a time among parallel
                                        // workers, and the token is re-checked because an earlier
                                        // answer may have cancelled.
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

                                                    // The question names the target blob's path. Any
                                                    // answer other than Yes cancels the whole upload.
                                                    if (TaskDialogMessageBox.Show(
                                                        dialog.Handle,
                                                        string.Format(Error.Continue, exc.GetExceptionMessage(), targetBlob.Path),
                                                        Resources.CloudXplorer,
                                                        MessageBoxButtons.YesNo,
                                                        MessageBoxIcon.Error) != DialogResult.Yes)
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
                                            // With a single file, the original exception reaches
                                            // the outer catch and is shown there.
                                            throw;
                                        }
                                    }
                                }

                                // Reached only after a failed file the user chose to go past,
                                // since success, skips and directories return earlier. The file
                                // counts as done at its descriptor size so the bar can still
                                // complete.
                                Interlocked.Increment(ref itemsSoFar);

                                parallel.SetProgress(idx, item.Size);
                            },
                            token.Token);
                    },
                token.Token);
            }
            catch (Exception exc)
            {
                // The error message is suppressed whenever the token was cancelled.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;

                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        exc.GetExceptionMessage(),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Whatever the outcome, ends the shell's asynchronous drop operation with result 0
                // and a Copy effect when the data object supports one. The token and dialog are
                // released after it.
                var async = DragDropHelper.GetAsync(dataObj);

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
        /// Replaces an existing blob with one local file by uploading it into the blob's parent,
        /// passing the blob as state. An empty path is rejected with ArgumentNullException just as
        /// a null one is.
        /// </summary>
        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob, UploadBehavior behavior, object state)
        {
            if (string.IsNullOrEmpty(item))
            {
                throw new ArgumentNullException("item");
            }

            if (targetBlob == null)
            {
                throw new ArgumentNullException("targetBlob");
            }

            // Casting to BlobItem throws for any other implementation. A page blob target adds the
            // PageBlob flag so the new contents are written as a page blob.
            if (((BlobItem)targetBlob).Blob.Properties.BlobType == BlobType.PageBlob)
            {
                behavior |= UploadBehavior.PageBlob;
            }

            return UploadAsync(owner, new[] { item }, targetBlob.GetParent(), behavior, targetBlob);
        }

        /// <summary>
        /// Uploads local files and folders into target. Compress zips each folder into one blob,
        /// ForceOverwrite starts with overwrite-all on, PageBlob selects the blob type for files,
        /// and Asynchronous skips the wait below. items must be non-empty because its first path
        /// gives the source label.
        /// </summary>
        public async Task UploadAsync(
            HandleRef owner,
            string[] items,
            ICloudItem target,
            UploadBehavior behavior,
            object state)
        {
            bool compress = behavior.HasFlag(UploadBehavior.Compress);
            bool forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);

            SynchronizationContext context = SynchronizationContext.Current;

            // Only the synchronous mode creates an event. It is handed to _CompleteBehavior at the
            // end of the worker, and the caller's wait loop below watches it.
            var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Copying,
                Mode = OperationMode.Preflight,
                TargetPath = string.Format(
                    "{0}:{1}",
                    target.StorageAccount.AccountInfo,
                    IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = Path.GetDirectoryName(items[0])
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                // The task is kept rather than awaited at once so the synchronous mode can pump
                // messages while it runs.
                var task = Task.Run(
                    async () =>
                    {
                        // The disposable returned here may be null. When it is not null, it is
                        // given the chance to upload to target after every item has finished, and
                        // it is disposed when the block ends.
                        using (var tempTarget = await target.DownloadTempIfNeededAsync())
                        {
                            bool skipAll = false;
                            bool overwriteAll = forceOverwrite;
                            bool snapshotOverwrite = false;

                            long itemsSoFar = 0;

                            // The total is the sum of the size member of every tuple returned for
                            // the paths, counted before the dialog starts.
                            long totalBytes = _CountDirectoryItemsAndSize(items).Sum(x => x.Item2);

                            // InitUploadBehavior runs on the UI thread, and its return value
                            // replaces the byte total used for percentages.
                            context.Send(_ => totalBytes = InitUploadBehavior(context, true, items, dialog, totalBytes, token), null);

                            // Upload items

                            Func<long, bool> progress = completed =>
                            {
                                // Shows completed bytes as a percentage of the current total,
                                // which is read atomically because it may change. For example, 500
                                // of 2000 bytes shows 25 percent.
                                context.Send(_ =>
                                {
                                    long value = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                                    if (value > 0)
                                    {
                                        dialog.TotalSize = (ulong)value;
                                        dialog.Value = (ulong)((completed * 100) / value);
                                    }

                                    dialog.Size = (ulong)completed;
                                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);
                                
                                return token.IsCancellationRequested;
                            };

                            var parallel = new ParallelState(items.Length, progress);
                            // Shared by every worker through the ref argument below, so each call
                            // sees, and may change, the value the previous call left.
                            string relativePath = null;

                            await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, async idx =>
                            {
                                string fileName = items[idx];

                                string fileNameRelative = FileHelper.PathStripDirectory(fileName, ref relativePath);

                                FileInfo fileInfo = new FileInfo(fileName);
                                bool isDirectory = fileInfo.Attributes.HasFlag(FileAttributes.Directory);
                                // A file or folder with the Temporary attribute passes true as the
                                // recycle argument of _UploadFileAsync.
                                bool recycle = fileInfo.Attributes.HasFlag(FileAttributes.Temporary);

                                if (isDirectory)
                                {
                                    // With Compress, a folder is zipped into a temporary file and
                                    // that single zip is uploaded in place of its contents.
                                    if (compress)
                                    {
                                        dialog.TargetPath = $"{target.Name}:{relativePath}";

                                        // A progress object for the compression step, tied to the
                                        // dialog and the token. Its Directory is set to the dialog
                                        // once the target is known.
                                        Progress zlibProgress = _CreateProgress(
                                            dialog,
                                            null,
                                            null,
                                            null,
                                            null,
                                            token,
                                            1,
                                            0);

                                        // A GUID name keeps temporary zips from parallel folders
                                        // apart.
                                        string fileNameTemp = Path.GetTempPath() + Guid.NewGuid().ToString() + ".zip";

                                        try
                                        {
                                            // The callback resolves the target folder for this
                                            // source folder, replaces target with it, and takes
                                            // the bytes ParallelState holds off _bytesCompleted.
                                            // It then resets the dialog to show the zip.
                                            _BuildFolderStructureAndCompress(fileName, fileNameTemp, zlibProgress, () =>
                                            {
                                                string folderPath;

                                                target = new FolderItem(target.CreateTargetFolderForFile(fileName, out folderPath));

                                                folderPath = folderPath + FileHelper.FileNameToBlobName(Path.GetFileName(fileNameTemp));

                                                Blob blob = BlobHelper.GetTargetBlob(target, folderPath, BlobType.BlockBlob);

                                                Interlocked.Add(ref _bytesCompleted, -parallel.TotalBytes);

                                                context.Send(_ =>
                                                {
                                                    dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(null, fileNameTemp);
                                                    dialog.TargetPath = $"{target.Name}:{GetRelativePath(new BlobItem(blob), target)}.zip";
                                                    dialog.Value = 0;

                                                    zlibProgress.Directory = dialog;
                                                }, null);
                                            });

                                            // The local name points at the temporary zip, while
                                            // the blob is named after the source folder with
                                            // ".zip" appended, under the same relative path.
                                            var newFileNameRelative = relativePath + FileHelper.FileNameToBlobName(Path.GetFileName(fileNameTemp));
                                            var blobName = relativePath + FileHelper.FileNameToBlobName(Path.GetFileName(fileName)) + ".zip";

                                            bool skip = false;

                                            // The zip always goes up as a block blob. Its progress
                                            // is added both to _bytesCompleted and to this
                                            // folder's slot.
                                            await _UploadFileAsync(blobName, false, recycle, ref overwriteAll, ref skipAll, context, dialog, token,
                                                target, fileInfo, newFileNameRelative, ref skip, ref snapshotOverwrite,
                                                totalBytes, itemsSoFar, parallel, idx, 0, items,
                                                (completed, source) =>
                                                {
                                                    Interlocked.Add(ref _bytesCompleted, completed);

                                                    return parallel.SetProgress(idx, completed);
                                                },
                                                (blob1, source) =>
                                                {
                                                    token.Token.ThrowIfCancellationRequested();

                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(blob1));
                                                }
                                            );

                                            // The whole folder counts as one item, with its slot
                                            // set to the zip's size on disk.
                                            Interlocked.Increment(ref itemsSoFar);

                                            parallel.SetProgress(idx, new FileInfo(fileNameTemp).Length);
                                        }
                                        finally
                                        {
                                            // The temporary zip is deleted whether the upload
                                            // succeeded or not.
                                            FileHelper.Delete(fileNameTemp);
                                        }

                                        return;
                                    }

                                    string targetPath;

                                    // Without Compress, the folder is created under target and
                                    // announced before its contents are walked.
                                    Folder folder = target.CreateTargetFolderForFile(fileName, out targetPath);

                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                                    // The folder's subfolders and files follow under its name.
                                    string parentDirectory = Path.GetDirectoryName(fileName.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                                    // A running total of finished files' bytes, so this folder's
                                    // single slot grows across files. For example, after files of
                                    // 1000 and 500 bytes, the third reports 1500 plus its own
                                    // progress.
                                    long folderBytes = 0;
                                    // The walk stops when the token is cancelled, a null result
                                    // counts as empty, and the first entry is skipped. Names are
                                    // made relative to the folder's parent so they start with the
                                    // folder's own name.
                                    foreach (var entry in (DiscoverFiles(new[] { fileName }, (c, s) => token.IsCancellationRequested) ?? Enumerable.Empty<FileSystemInfo>()).Skip(1))
                                    {
                                        string entryName = FileHelper.FileNameToBlobName(FileHelper.GetRelativePath(entry, parentDirectory));
                                        if (entry is DirectoryInfo)
                                        {
                                            // Subfolders are created as folders and nothing is
                                            // uploaded for them.
                                            await BlobHelper.GetTargetFolder(target, entryName).CreateAsync();
                                            continue;
                                        }

                                        bool skipEntry = false;
                                        long bytesBefore = folderBytes;
                                        await _UploadFileAsync(entryName, behavior.HasFlag(UploadBehavior.PageBlob), recycle, ref overwriteAll, ref skipAll, context, dialog, token,
                                            target, (FileInfo)entry, entryName, ref skipEntry, ref snapshotOverwrite, totalBytes,
                                            itemsSoFar, parallel, idx, items.Length, items,
                                            (completed, source) => parallel.SetProgress(idx, bytesBefore + completed),
                                            (blob, source) => NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(blob)));
                                        // Each file's full length is added once its upload call
                                        // returns, whether it was uploaded or skipped.
                                        folderBytes += ((FileInfo)entry).Length;
                                        Interlocked.Increment(ref itemsSoFar);
                                    }

                                    // The count and slot were already updated file by file, so the
                                    // shared steps at the end of the delegate are skipped.
                                    return;
                                }
                                else
                                {
                                    // A single file's target blob comes from its path relative to
                                    // the common directory. The absolute path of that blob's URI
                                    // is passed as the name.
                                    Blob targetBlob = FileHelper.FileNameToBlob(target, fileNameRelative, BlobType.BlockBlob);

                                    await _UploadFileAsync(new Uri(targetBlob.Uri).AbsolutePath, behavior.HasFlag(UploadBehavior.PageBlob), recycle, ref overwriteAll, ref skipAll, context, dialog, token,
                                        target, fileInfo, fileNameRelative, ref skipAll, ref snapshotOverwrite, totalBytes,
                                        itemsSoFar, parallel, idx, items.Length, items,
                                        (completed, source) =>
                                            parallel.SetProgress(idx, completed),
                                        (blob, source) =>
                                        {
                                            token.Token.ThrowIfCancellationRequested();

                                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(blob));
                                        }
                                    );
                                }

                                // Counts the file and sets its slot to the full length on disk
                                // once the upload call returns.
                                Interlocked.Increment(ref itemsSoFar);

                                parallel.SetProgress(idx, fileInfo.Length);
                            }, token.Token);

                            // After all items finish, this object may upload to target. A true
                            // result sends a creation notice for target.
                            if (tempTarget != null && await tempTarget.UploadTempIdAsync(target))
                            {
                                if (items.Length == 1)
                                {
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, target);
                                }
                                else
                                {
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, target);
                                }
                            }
                        }

                        bool cancel = false;

                        // _CompleteBehavior runs on the UI thread with the event. A true return
                        // cancels the token.
                        context.Send(_2 => cancel = _CompleteBehavior(dialog, state, behavior, @event), null);

                        if (cancel)
                        {
                            token.Cancel();
                        }
                    },
                    token.Token);

                // In synchronous mode the caller waits here for the event while the worker runs.
                if (@event != null)
                {
                    // Waking every 250 ms keeps the UI responsive while waiting for the worker to
                    // signal.
                    // A failed upload never signals, so the loop also ends when the task does.
                    while (!task.IsCompleted && WaitHandle.WaitAny(new WaitHandle[] { @event }, TimeSpan.FromMilliseconds(250)) == WaitHandle.WaitTimeout)
                    {
                        // Pumps pending window messages so the dialog and owner window keep
                        // painting and taking input.
                        Application.DoEvents();
                    }

                    @event.Dispose();
                    @event = null;
                }

                // Awaiting the finished task rethrows any worker exception into the catch below.
                await task;
            }
            catch (Exception exc)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;

                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        exc.GetExceptionMessage(),
                        Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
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
        /// The folder's default attributes, then the content type and cache control that the blob
        /// name gives where none is set, as an upload gives them.
        /// </summary>
        private static void ApplyDefaultAttributes(Blob targetBlob)
        {
            // The recursively resolved default attributes for the blob's location may be null, in
            // which case only the name-based fallbacks apply.
            var attributes = IoC.Resolve<DefaultAttributesManager>().GetRecursive(new BlobItem(targetBlob));

            if (attributes != null)
            {
                if (!string.IsNullOrEmpty(attributes.ContentType))
                {
                    targetBlob.Properties.ContentType = attributes.ContentType;
                }

                if (!string.IsNullOrEmpty(attributes.ContentEncoding))
                {
                    targetBlob.Properties.ContentEncoding = attributes.ContentEncoding;
                }

                if (!string.IsNullOrEmpty(attributes.ContentLanguage))
                {
                    targetBlob.Properties.ContentLanguage = attributes.ContentLanguage;
                }

                if (!string.IsNullOrEmpty(attributes.CacheControl))
                {
                    targetBlob.Properties.CacheControl = attributes.CacheControl;
                }

                if (!string.IsNullOrEmpty(attributes.ContentDisposition))
                {
                    // "$FILENAME" is replaced by the blob name. For example, "attachment;
                    // filename=$FILENAME" on "report.pdf" gives "attachment; filename=report.pdf".
                    targetBlob.Properties.ContentDisposition = attributes.ContentDisposition.Replace("$FILENAME", targetBlob.Name);
                }
            }

            // The name-based content type is used only when neither the defaults nor the blob
            // already set one.
            if (string.IsNullOrEmpty(targetBlob.Properties.ContentType))
            {
                targetBlob.Properties.ContentType = ContentTypeManager.GetContentType(targetBlob.Name);
            }

            // Cache control follows the same rule: it is filled from the name only when still
            // empty.
            if (string.IsNullOrEmpty(targetBlob.Properties.CacheControl))
            {
                targetBlob.Properties.CacheControl = CacheControlManager.GetCacheControl(targetBlob.Name);
            }
        }
    }
}

#pragma warning restore 1591
