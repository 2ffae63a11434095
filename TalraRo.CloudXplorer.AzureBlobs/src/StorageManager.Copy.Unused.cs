/*
 * Copies, moves or renames a set of blob storage items into a target folder, showing a
 * confirmation prompt and a progress dialog that are driven through the caller's synchronization
 * context. The selection is first expanded into a flat list of work items, and then each item is
 * processed by a local function with at most four running in parallel. Folders and placeholder
 * blobs become target folders, and real blobs are copied server side. Workers share the overwrite
 * and skip choices, a processed-item counter and a progress state, and the same dialog for
 * prompts. For moves and renames, each source is deleted after its copy succeeds. The cache entry
 * for the source folder is dropped at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    public partial class StorageManager : IStorageManager
    {
        #region Copy

        /// <summary>
        /// Must be called on a thread whose SynchronizationContext is set, because every dialog
        /// update is marshalled through it with Send. Relative target names are computed against
        /// source. crossAccount selects the server-side copy path with status polling. Any
        /// operationType other than Copy deletes each source item after it has been copied.
        /// </summary>
        public async Task Copy(
            IWin32Window parent, ICloudItem source, ICloudItem[] items, ICloudFolderItem target, CancellationTokenSource token, 
            bool crossAccount = false, StorageOperationType operationType = StorageOperationType.Copy)
        {
            var context = SynchronizationContext.Current;
            string query = operationType == StorageOperationType.Move
                ? Properties.Resources.DialogMove
                : Properties.Resources.DialogCopy;
            // Send runs the prompt synchronously on the UI context. Any answer but Yes cancels the
            // token, and the method then returns before the dialog opens.
            context.Send(_ => 
                {
                    // The item name is put into the question only when exactly one item is
                    // selected; otherwise null is passed and the message leaves it out.
                    if (TaskDialogMessageBox.Show(
                        parent,
                        ExceptionHelper.GetSImpleQueryMessage(items.Length == 1 ? items[0].Name : null, target.Name, query),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                    {
                        token.Cancel();
                    }
                }, null);
            
            // The dialog is disposed when this block ends, so processItem is declared inside the
            // block and is only invoked while the dialog is alive.
            using (var dialog = new OperationsProgressDialog(parent, operationType))
            {
                context.Send(_ =>
                {
                    dialog.Mode = OperationMode.CalculatingSize;
                    dialog.ShowsTimeRemaining = true;
                    dialog.DisplaysTargetPath = false;
                    dialog.TotalValue = 100;
                }, null);

                // discover

                if (token.IsCancellationRequested) return;

                // The callback runs on the UI context and adds each reported increment of count
                // and size to the dialog totals. A cancel pressed in the dialog during discovery
                // cancels the token.
                var workItems = await DiscoverAsync(
                    parent.Handle,
                    items,
                    ListBehavior.NoSizes,
                    token.Token,
                    (inc, incSize) => {  context.Send(_ =>
                    {
                        dialog.TotalCount += inc;
                        dialog.TotalSize += incSize;

                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        }
                    }, null); });

                if (token.IsCancellationRequested) return;

                // Progress is tracked per work item index, so the state is sized to the number of
                // work items.
                var state = new ParallelState(workItems.Count);
                // These three flags are shared by all parallel workers through the closure. They
                // are written only inside the UI callbacks of the overwrite prompt, and once set
                // for all items they steer every later conflict.
                var snapshotOverwriteAll = false;
                var overwriteAll = false;
                var skipAll = false;
                // At most four items are copied or polled at the same time.
                int dop = 4;
                var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = dop };

                // Counts processed items, whether copied, skipped or failed. Workers change it
                // only with Interlocked operations.
                var itemsSoFar = 0;

                context.Send(_ =>
                {
                    dialog.Mode = OperationMode.Normal;
                    dialog.ShowsTimeRemaining = true;
                    dialog.DisplaysTargetPath = false;
                    dialog.TotalValue = 100;
                }, null);

                try
                {
                    // The loop runs over indices rather than items, so each worker knows its slot
                    // for state.SetProgress.
                    await ParallelHelper.ForEachAsync(
                        Enumerable.Range(0, workItems.Count),
                        parallelOptions.MaxDegreeOfParallelism,
                        processItem,
                        token.Token);
                }
                catch (OperationCanceledException) 
                {
                    // Cancellation ends the loop quietly. The dialog is only marked cancelled, and
                    // the cache removal below still runs.
                    dialog.IsCancelled = true;
                }

                // The source folder's cached listing is dropped after all work has finished or
                // been cancelled, so it is listed again on next access.
                Cache.Remove(CacheHelper.GetCacheKey(source));

                // Processes one work item. Non-blob folders and placeholder blobs only create
                // target folders. Other blobs are copied with conflict handling, counted,
                // announced and, for moves, deleted. Errors other than cancellation are reported
                // and counted instead of being thrown.
                async Task processItem(int index)
                {
                    string relativeName;
                    var item = workItems[index];
                    var blobItem = item as ICloudBlobItem;
                    if (blobItem == null)
                    {
                        var folderItem = item as ICloudFolderItem;
                        if (folderItem != null)
                        {
                            // The relative path is computed by the storage manager registered for
                            // the item's own account type, because the item may belong to a
                            // different kind of account than this manager.
                            relativeName = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetRelativePath(folderItem, source);

                            var targetFolder = BlobHelper.GetTargetFolder(target, relativeName);
                            await targetFolder.CreateAsync();
                            // A rename does not raise ItemAdded for the new folder.
                            if (operationType != StorageOperationType.Rename)
                            {
                                NotificationManager.ChangeNotify(NotificationEvent.ItemAdded, new FolderItem(targetFolder));
                            }
                        }
                        return;
                    }

                    relativeName = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetRelativePath(blobItem, source);

                    // A placeholder blob stands for a folder. Only the directory part of its
                    // relative name is created at the target, and no blob is copied.
                    if (blobItem.IsPlaceholder)
                    {
                        var targetFolder = BlobHelper.GetTargetFolder(target, Path.GetDirectoryName(relativeName));
                        await targetFolder.CreateAsync();

                        // For a move or rename, the source placeholder is deleted and its parent
                        // is notified. A failed delete is only logged.
                        if (operationType != StorageOperationType.Copy)
                        {
                            try
                            {
                                await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SilentDeleteAsync(new[] {item}, true);

                                NotificationManager.ChangeNotify(
                                    NotificationEvent.FolderChanged,
                                    item.GetParent());
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);
                            }
                        }

                        if (operationType != StorageOperationType.Rename)
                        {
                            NotificationManager.ChangeNotify(
                                NotificationEvent.ItemAdded,
                                new FolderItem(targetFolder));
                        }
                        return;
                    }

                    // if this is a copy in the same virtual directory, rename the blob
                    if (source.Equals(target))
                    {
                        relativeName = string.Format(
                            "{0} - {1}{2}",
                            Path.GetFileNameWithoutExtension(relativeName),
                            Properties.Resources.Copy,
                            Path.GetExtension(relativeName));
                    }

                    context.Send(_ =>
                    {
                        dialog.ItemPath = string.Format(
                            "{0}:{1}",
                            source is ICloudContainerItem
                                ? Properties.Resources.Root
                                : FormatHelper.FormatEllipsis(source.Name, 10),
                            relativeName);
                        // CompareExchange with 0 and 0 never changes the counter. It only reads
                        // its current value atomically.
                        dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                        // Integer percentage of processed items; for example, 3 of 8 items gives
                        // 300 / 8 = 37.
                        dialog.Value = (dialog.Count * 100) / (ulong)workItems.Count;
                        dialog.Size = (ulong)state.TotalBytes;
                        if (dialog.IsCancelled)
                        {
                            token.Cancel();
                        }
                    }, null);
                    
                    token.Token.ThrowIfCancellationRequested();

                    try
                    {
                        // The snapshot choice for this item starts from the current "for all"
                        // setting and may be changed by this item's own prompt.
                        var snapshotOverwrite = snapshotOverwriteAll;
                        // The target keeps the source blob's type when the item is a BlobItem, and
                        // any other item becomes a block blob.
                        var targetBlob = BlobHelper.GetTargetBlob(
                            target, relativeName, item is BlobItem ? ((BlobItem)item).Blob.Properties.BlobType : BlobType.BlockBlob );
                        // The first attempt fails on an existing blob unless "overwrite all" was
                        // chosen without snapshots. With "snapshot all", the conflict is still
                        // raised so that a snapshot can be taken before the retry overwrites the
                        // blob.
                        bool failIfExists = !overwriteAll || snapshotOverwriteAll;
                        while (true)
                        {
                            try
                            {
                                if (crossAccount)
                                {
                                    string copyId = null;
                                    // Between different account types, the target copies from a
                                    // signature URL for the source that expires 14 days from now.
                                    // Within the same type, it copies directly from the source
                                    // blob object.
                                    if (target.StorageAccount.Type != item.StorageAccount.Type)
                                    {
                                        copyId = await targetBlob.CopyFromAsync(
                                            IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetSignature(item, DateTime.UtcNow.AddDays(14)),
                                            failIfExists);
                                    }
                                    else
                                    {
                                        copyId = await targetBlob.CopyFromAsync(
                                            ((BlobItem)item).Blob,
                                            failIfExists);
                                    }

                                    // A non-empty copy id means the copy continues on the server,
                                    // so the target is polled until the copy reaches a final
                                    // status.
                                    if (!string.IsNullOrEmpty(copyId))
                                    {
                                        while (true)
                                        {
                                            try
                                            {
                                                await targetBlob.GetPropertiesAsync();
                                            }
                                            catch (StorageException exc)
                                            {
                                                Log.Exception(exc);
                                                var ri = exc.RequestInformation;
                                                // If the target disappears while being polled (404
                                                // or 410), polling stops and the item is counted as
                                                // done without checking its copy status.
                                                switch (ri.HttpStatusCode)
                                                {
                                                    case 404:
                                                    case 410:
                                                        goto breakStatement;
                                                }
                                            }
                                            
                                            if (targetBlob.Properties.CopyBytesSoFar != null)
                                            {
                                                // The bytes copied so far are stored for this index,
                                                // and the dialog shows the combined total from the
                                                // state.
                                                state.SetProgress(index, targetBlob.Properties.CopyBytesSoFar.Value);
                                                context.Send(_ =>
                                                    {
                                                        dialog.Size = (ulong)state.TotalBytes;
                                                        if (dialog.IsCancelled)
                                                        {
                                                            token.Cancel();
                                                        }
                                                    }, null);
                                            }
                                            else
                                            {
                                                context.Send(
                                                    _ =>
                                                    {
                                                        if (dialog.IsCancelled)
                                                        {
                                                            token.Cancel();
                                                        }
                                                    }, null);
                                            }

                                            if (targetBlob.Properties.CopyStatus == CopyStatus.Failed ||
                                                targetBlob.Properties.CopyStatus == CopyStatus.Aborted)
                                            {
                                                throw new ApplicationException(targetBlob.Properties.CopyStatusDescription);
                                            }

                                            // An aborted copy is handled like a failed one; only
                                            // a successful one counts as done.
                                            if (targetBlob.Properties.CopyStatus == CopyStatus.Success)
                                            {
                                                break;
                                            }

                                            // On cancellation the pending server copy is aborted
                                            // first, and then the cancellation is thrown to the
                                            // outer catch.
                                            if (token.IsCancellationRequested)
                                            {
                                                await targetBlob.AbortExtendedCopyAsync(copyId);
                                                token.Token.ThrowIfCancellationRequested();
                                            }
                                            
                                            // The poll interval grows with the source size: 1
                                            // second up to 1 MiB, 2 seconds up to 1 GiB, and 10
                                            // seconds above that. For example, a 500 MB blob is
                                            // polled every 2 seconds. A null size counts as 0.
                                            await Task.Delay(TimeSpan.FromSeconds((item.Size ?? 0) <= 1 * 1024 * 1024 ? 1 : (item.Size ?? 0) <= 1024 * 1024 * 1024 ? 2 : 10));
                                        }
                                    }
                                }
                                else
                                {
                                    // The non-cross-account copy completes within this await, so
                                    // the whole size is recorded as progress at once.
                                    await ((BlobItem)item).Blob.CopyAsync(targetBlob, failIfExists);
                                    state.SetProgress(index, item.Size ?? 0);
                                }

                                break;
                            }
                            catch (StorageException exc)
                            {
                                Log.Exception(exc);
                                // Only 409 Conflict, meaning the target already exists, leads to
                                // the overwrite handling below. Any other storage error goes to
                                // the outer catch.
                                if (exc.RequestInformation.HttpStatusCode != 409)
                                {
                                    throw;
                                }
                            }

                            // Another worker may have chosen "skip all"; the item is then counted
                            // and left out.
                            if (skipAll)
                            {
                                Interlocked.Increment(ref itemsSoFar);
                                return;
                            }

                            // blob exists
                            if (!overwriteAll)
                            {
                                bool skip = false;

                                // The lock keeps parallel workers from showing overwrite prompts
                                // at the same time. Inside the callback the flags are checked
                                // again, because another worker may have answered "for all" while
                                // this one waited.
                                lock (context)
                                {
                                    context.Send(_ =>
                                    {
                                        bool doForAll;
                                        if (token.IsCancellationRequested || overwriteAll || skipAll)
                                        {
                                            return;
                                        }

                                        // Cancel stops everything, Ignore skips this blob, Retry
                                        // snapshots and then overwrites, and OK overwrites. The
                                        // "for all" box copies the choice into the shared flags.
                                        switch (TaskDialogHelper.RequestOverwriteBlob(
                                            dialog.Handle, relativeName, false, out doForAll))
                                        {
                                            case DialogResult.Cancel:
                                                token.Cancel();
                                                break;
                                            case DialogResult.Ignore:
                                                skip = true;
                                                snapshotOverwrite = false;
                                                break;
                                            case DialogResult.Retry:
                                                snapshotOverwrite = true;
                                                break;
                                            case DialogResult.OK:
                                                snapshotOverwrite = false;
                                                break;
                                        }
                                        skipAll = skip && doForAll;
                                        overwriteAll = !skip && doForAll;
                                        snapshotOverwriteAll = snapshotOverwrite && doForAll;
                                    }, null);
                                }

                                token.Token.ThrowIfCancellationRequested();
                                // skipAll is checked as well because another worker may have set
                                // it while this one was waiting for the lock.
                                if (skip || skipAll)
                                {
                                    Interlocked.Increment(ref itemsSoFar);
                                    return;
                                }
                            }

                            // A failed snapshot is only logged, and the overwrite still goes
                            // ahead.
                            if (snapshotOverwrite || snapshotOverwriteAll)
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

                            // The retry overwrites the existing blob.
                            failIfExists = false;
                        }

                    // Reached after a finished copy or when the target vanished during polling.
                    breakStatement:

                        Interlocked.Increment(ref itemsSoFar);
                        context.Send(_ =>
                        {
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                            dialog.Value = (dialog.Count * 100) / (ulong)workItems.Count;
                            dialog.Size = (ulong)state.TotalBytes;
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        NotificationManager.ChangeNotify(
                            NotificationEvent.ItemChanged, new BlobItem(targetBlob));

                        // Move and rename delete the source only after the copy has finished. A
                        // failed delete is logged and does not turn the item into an error.
                        if (operationType != StorageOperationType.Copy)
                        {
                            try
                            {
                                await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SilentDeleteAsync(new[] {item}, true);
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);
                            }
                        }

                        token.Token.ThrowIfCancellationRequested();
                    }
                    catch (Exception exc)
                    {
                        Log.Exception(exc);
                        
                        if (ExceptionHelper.IsCanceled(exc)) { return; }

                        lock (context)
                        {
                            if (workItems.Count > 1)
                            {
                                context.Send(_ =>
                                {
                                    // Once the operation is cancelled, no further error prompts
                                    // are shown.
                                    if (token.IsCancellationRequested)
                                    {
                                        return;
                                    }
                                    dialog.Mode = OperationMode.Error;
                                    // The timer is paused so that the time the error dialog stays
                                    // open does not distort the time remaining estimate.
                                    dialog.SuspendTimer();
                                    if (TaskDialogMessageBox.Show(
                                            dialog.Handle,
                                            string.Format(
                                                Properties.Error.Continue,
                                                ExceptionHelper.GetExceptionMessage(exc),
                                                IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item)),
                                            Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Error) != DialogResult.Yes)
                                    {
                                        token.Cancel();
                                    }
                                    dialog.ResumeTimer();
                                    dialog.Mode = OperationMode.Normal;
                                }, null);

                                token.Token.ThrowIfCancellationRequested();
                            }
                            else
                            {
                                context.Send(_ =>
                                {
                                    dialog.Mode = OperationMode.Error;
                                    dialog.SuspendTimer();
                                    TaskDialogMessageBox.Show(
                                        dialog.Handle,
                                        ExceptionHelper.GetExceptionMessage(exc),
                                        Properties.Resources.CloudXplorer,
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Error);
                                    dialog.ResumeTimer();
                                    dialog.Mode = OperationMode.Normal;
                                }, null);
                            }
                        }
                   
                        // Failed items are counted too, so the count reaches the total even when
                        // errors occur.
                        Interlocked.Increment(ref itemsSoFar);
                    }
                }
            }
        }

        #endregion
    }
}
