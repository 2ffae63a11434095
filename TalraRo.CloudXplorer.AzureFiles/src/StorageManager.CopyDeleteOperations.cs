/*
 * Copies and deletes Azure Files items and reports progress in a dialog that is only touched
 * through a SynchronizationContext. CopyItemAsync handles one work item. It copies directly within
 * an account, or starts a server-side copy that it polls until done. When the target exists, the
 * user chooses to overwrite or skip, and on a move the source is deleted afterwards. Parallel
 * workers share the itemsSoFar counter, the overwriteAll and skipAll flags and the owner's
 * cancellation token. DeleteOperation runs in a fixed order: confirm, discover, set up the dialog,
 * delete files and shares in parallel, delete folders one by one, then drop the source's cache
 * entry.
 */
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.AzureFiles.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using Microsoft.WindowsAzure.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureFiles
{
    public partial class StorageManager : IStorageManager
    {
        #region Private Methods

        private sealed partial class CopyFilesOperation
        {
            /// <summary>
            /// Processes workItems[idx]; idx also names this item's progress slot in state.
            /// Successes, skips and errors the user lets pass add one to itemsSoFar, while ignored
            /// items, placeholders and cancellations do not.
            /// </summary>
            internal async Task CopyItemAsync(int idx)
            {
                // Items that are not ICloudBlobItem return without being counted.
                var item = workItems[idx] as ICloudBlobItem;
                if (item == null)
                {
                    return;
                }

                // Placeholders are never copied; a move removes them from the source and notifies
                // the parent, and a failed delete is only logged.
                if (item.IsPlaceholder)
                {
                    if (owner.operationType != StorageOperationType.Copy)
                    {
                        try
                        {
                            await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SilentDeleteAsync(new ICloudItem[] { item }, true);
                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item.GetParent());
                        }
                        catch (Exception exc)
                        {
                            Log.Exception(exc);
                        }
                    }
                    return;
                }

                var relativeName = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetRelativePath(item, owner.source);
                // A copy onto its own source gets a new name: the name without extension, " - ",
                // Resources.Copy, then the extension. With "docs/a.txt", the Substring keeps
                // "docs/", and the result is "docs/a - " + Resources.Copy + ".txt".
                if (owner.source.Equals(owner.target))
                {
                    relativeName = string.Format("{0}{1} - {2}{3}",
                        relativeName.Substring(0, relativeName.Length - Path.GetFileName(relativeName).Length),
                        Path.GetFileNameWithoutExtension(relativeName),
                        Resources.Copy, Path.GetExtension(relativeName));
                }

                // Send blocks until the UI thread has updated the dialog, so a cancel pressed
                // there is already on the token when the next statement checks it. Value is a
                // whole percentage: 3 of 12 items done gives 25.
                owner.context.Send(
                    delegate
                        {
                            owner.dialog.ItemPath = string.Format("{0}:{1}",
                                owner.source is ICloudContainerItem ? Resources.Root : FormatHelper.FormatEllipsis(owner.source.Name, 10),
                                relativeName);
                            // CompareExchange with 0 and 0 reads itemsSoFar atomically while other
                            // workers may be incrementing it.
                            owner.dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                            owner.dialog.Value = owner.dialog.Count * 100 / (ulong)workItems.Count;
                            owner.dialog.Size = (ulong)state.TotalBytes;

                            if (owner.dialog.IsCancelled)
                            {
                                owner.token.Cancel();
                            }
                        }, null);
                owner.token.Token.ThrowIfCancellationRequested();

                try
                {
                    // failIfExists starts false only when the user already chose to overwrite all.
                    var targetFile = FileHelper.GetTargetFile(owner.target, relativeName);
                    var failIfExists = !overwriteAll;

                    // Runs once more after a 409 conflict the user resolved as overwrite, now with
                    // failIfExists false.
                    while (true)
                    {
                        try
                        {
                            if (owner.crossAccount)
                            {
                                string copyId;
                                // Across account types the source is passed as a signature valid
                                // for 14 days; within the same type the source file object is
                                // passed directly.
                                if (owner.target.StorageAccount.Type != item.StorageAccount.Type)
                                {
                                    var sourceManager = IoC.Resolve<IStorageManager>(item.StorageAccount.Type);
                                    copyId = await targetFile.CopyFromAsync(
                                        sourceManager.GetSignature(item, DateTime.UtcNow.AddDays(14), null), failIfExists);
                                }
                                else
                                {
                                    copyId = await targetFile.CopyFromAsync(((FileItem)item).File, failIfExists);
                                }

                                // A non-empty copy id means the server copy is still running and
                                // is polled; an empty id ends the item as done.
                                if (!string.IsNullOrEmpty(copyId))
                                {
                                    while (true)
                                    {
                                        try
                                        {
                                            // Refreshes Properties, which the checks below read
                                            // for progress and status.
                                            await targetFile.GetPropertiesAsync();
                                        }
                                        catch (StorageException ex)
                                        {
                                            Log.Exception(ex);
                                            var statusCode = ex.RequestInformation.HttpStatusCode;
                                            // A 404 or 410 means the target file is gone, so
                                            // polling stops with an error. Any other storage error
                                            // is logged and polling continues with the properties
                                            // from the last successful fetch.
                                            if (statusCode == 404 || statusCode == 410)
                                            {
                                                throw;
                                            }
                                        }

                                        // The bytes copied so far go into this item's slot, and
                                        // the dialog size comes from state.TotalBytes.
                                        if (targetFile.Properties.CopyBytesSoFar.HasValue)
                                        {
                                            state.SetProgress(idx, targetFile.Properties.CopyBytesSoFar.Value);
                                            owner.context.Send(
                                                delegate
                                                    {
                                                        owner.dialog.Size = (ulong)state.TotalBytes;

                                                        if (owner.dialog.IsCancelled)
                                                        {
                                                            owner.token.Cancel();
                                                        }
                                                    }, null);
                                        }
                                        else
                                        {
                                            owner.context.Send(
                                                delegate
                                                    {
                                                        if (owner.dialog.IsCancelled)
                                                        {
                                                            owner.token.Cancel();
                                                        }
                                                    }, null);
                                        }

                                        // A failed or aborted copy raises an ApplicationException.
                                        // The StorageException handler below does not catch it, so
                                        // it reaches the outer error handler.
                                        if (targetFile.Properties.CopyStatus == CopyStatus.Failed ||
                                            targetFile.Properties.CopyStatus == CopyStatus.Aborted)
                                        {
                                            throw new ApplicationException(targetFile.Properties.CopyStatusDescription);
                                        }

                                        if (targetFile.Properties.CopyStatus == CopyStatus.Success)
                                        {
                                            break;
                                        }

                                        // The pending server copy is aborted before cancellation
                                        // is thrown, so it does not keep running.
                                        if (owner.token.IsCancellationRequested)
                                        {
                                            await targetFile.AbortExtendedCopyAsync(copyId);
                                            owner.token.Token.ThrowIfCancellationRequested();
                                        }

                                        // The poll interval grows with size: up to 1 MiB waits 1
                                        // second, over 1 GiB waits 10, anything between waits 2. A
                                        // 500 MB file waits 2 seconds; an unknown size counts as 0
                                        // and waits 1.
                                        var delay = item.Size.GetValueOrDefault() <= 1048576L
                                            ? 1
                                            : (item.Size.GetValueOrDefault() > 1073741824L ? 10 : 2);
                                        await Task.Delay(TimeSpan.FromSeconds(delay));
                                    }
                                }
                            }
                            else
                            {
                                // A copy within the account finishes in one call, so this item's
                                // progress is set straight to its full size.
                                await ((FileItem)item).File.CopyAsync(targetFile, failIfExists);
                                state.SetProgress(idx, item.Size.GetValueOrDefault());
                            }
                            break;
                        }
                        catch (StorageException storageException)
                        {
                            Log.Exception(storageException);

                            // 409 means the target exists. With skipAll the item counts as done
                            // without copying; with overwriteAll it goes straight to the retry.
                            if (storageException.RequestInformation.HttpStatusCode == 409)
                            {
                                if (skipAll)
                                {
                                    Interlocked.Increment(ref itemsSoFar);
                                    return;
                                }

                                if (!overwriteAll)
                                {
                                    var skip = false;
                                    // The lock keeps parallel workers from showing overlapping
                                    // prompts. The flags are checked again inside because another
                                    // worker may have set them while this one waited.
                                    lock (owner.context)
                                    {
                                        owner.context.Send(
                                            delegate
                                                {
                                                    var applyToAll = false;
                                                    if (owner.token.IsCancellationRequested | overwriteAll | skipAll)
                                                    {
                                                        return;
                                                    }

                                                    // Cancel stops the whole operation, Ignore skips
                                                    // this item, and any other answer overwrites.
                                                    switch (TaskDialogHelper.RequestOverwriteCloudFile(owner.dialog.Handle, relativeName, false, out applyToAll))
                                                    {
                                                        case DialogResult.Cancel:
                                                            owner.token.Cancel();
                                                            break;
                                                        case DialogResult.Ignore:
                                                            skip = true;
                                                            break;
                                                    }

                                                    // Only when applyToAll is set does the answer become
                                                    // a standing skipAll or overwriteAll for later
                                                    // conflicts.
                                                    skipAll = skip & applyToAll;
                                                    overwriteAll = !skip & applyToAll;
                                                }, null);
                                    }
                                    owner.token.Token.ThrowIfCancellationRequested();

                                    // skipAll is checked too because the prompt may have returned
                                    // early after another worker chose skip all.
                                    if (skip | skipAll)
                                    {
                                        Interlocked.Increment(ref itemsSoFar);
                                        return;
                                    }
                                }

                                failIfExists = false;
                                continue;
                            }
                            // Storage errors other than 409 go to the outer handler.
                            throw;
                        }
                    }

                    Interlocked.Increment(ref itemsSoFar);
                    owner.context.Send(
                        delegate
                            {
                                owner.dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                owner.dialog.Value = owner.dialog.Count * 100 / (ulong)workItems.Count;
                                owner.dialog.Size = (ulong)state.TotalBytes;

                                if (owner.dialog.IsCancelled)
                                {
                                    owner.token.Cancel();
                                }
                            }, null);

                    // Notifies listeners with a new FileItem that wraps the target file.
                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                    // A move deletes the source only after a successful copy. If that delete
                    // fails, it is logged and the item still counts as copied.
                    if (owner.operationType != StorageOperationType.Copy)
                    {
                        try
                        {
                            await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SilentDeleteAsync(new ICloudItem[] { item }, true);
                        }
                        catch (Exception deleteException)
                        {
                            Log.Exception(deleteException);
                        }
                    }
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);

                    // Cancellation ends the item without a message and without counting it.
                    if (ExceptionHelper.IsCanceled(exc))
                    {
                        return;
                    }

                    lock (owner.context)
                    {
                        // With several items the user decides whether to continue, and No cancels
                        // everything. The throw then leaves before the counter is increased. A
                        // single item only shows the error. The dialog timer is paused while the
                        // message is open.
                        if (workItems.Count > 1)
                        {
                            owner.context.Send(
                                delegate
                                    {
                                        if (owner.token.IsCancellationRequested)
                                        {
                                            return;
                                        }

                                        owner.dialog.Mode = OperationMode.ErrorsHalted;
                                        owner.dialog.SuspendTimer();

                                        if (TaskDialogMessageBox.Show(owner.dialog.Handle,
                                                string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc),
                                                    IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item)),
                                                Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                        {
                                            owner.token.Cancel();
                                        }

                                        owner.dialog.ResumeTimer();
                                        owner.dialog.Mode = OperationMode.Run;
                                    }, null);
                            owner.token.Token.ThrowIfCancellationRequested();
                        }
                        else
                        {
                            owner.context.Send(
                                delegate
                                    {
                                        owner.dialog.Mode = OperationMode.ErrorsHalted;
                                        owner.dialog.SuspendTimer();
                                        TaskDialogMessageBox.Show(owner.dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                                            Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        owner.dialog.ResumeTimer();
                                        owner.dialog.Mode = OperationMode.Run;
                                    }, null);
                        }
                    }

                    // A failed item the user let pass is still counted, so Count can reach the
                    // item total.
                    Interlocked.Increment(ref itemsSoFar);
                }
            }
        }

        /// <summary>
        /// State for one delete run. The creator fills in the public fields before calling
        /// RunAsync, and the dialog and context are used from worker code through Send.
        /// </summary>
        private sealed class DeleteOperation
        {
            public SynchronizationContext context;
            public OperationsProgressDialog dialog;
            public string query;
            public CancellationTokenSource token;
            public HandleRef handleRef;
            public ICloudItem[] items;
            public ICloudItem source;
            public StorageManager manager;

            internal async Task RunAsync()
            {
                var files = new DeleteFilesOperation { owner = this };

                // The question is shown on the UI thread. Any answer but Yes cancels, and the next
                // line throws before anything is discovered or deleted.
                context.Send(ConfirmDelete, null);
                token.Token.ThrowIfCancellationRequested();

                // Discovery expands the selected items into every item to delete, and
                // OnDiscoverProgress raises the dialog totals as it goes.
                files.workItems = await manager.DiscoverAsync(handleRef, items, ListBehavior.None, token.Token, OnDiscoverProgress);
                token.Token.ThrowIfCancellationRequested();

                // InitializeDialog sets TotalCount to the full discovered count, replacing the
                // running total built during discovery.
                context.Send(files.InitializeDialog, null);

                // Shares and files are deleted in parallel, each task getting an index into
                // fileItems, with TaskHelper.Dop as the degree of parallelism.
                files.fileItems = files.workItems.Where(x => x is ShareItem || x is FileItem).ToList();
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, files.fileItems.Count), TaskHelper.Dop,
                    files.DeleteFileAsync, token.Token);

                // Folders are deleted after all files, one at a time, in order of descending name
                // length.
                var folderItems = files.workItems.OfType<FolderItem>()
                    .OrderByDescending(x => x.Folder.Properties.Name.Length)
                    .ToList();

                foreach (var folderItem in folderItems)
                {
                    var progress = new FolderProgress { files = files };

                    // An exception here ends the run, so the remaining folders and the cache
                    // removal below are skipped.
                    await folderItem.Folder.DeleteAsync();
                    NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, folderItem);

                    progress.relativeName = manager.GetRelativePath(folderItem, source);
                    context.Send(progress.ReportDeleted, null);
                    token.Token.ThrowIfCancellationRequested();
                }

                // The cache entry keyed by source is removed only when every delete above has
                // finished.
                Cache.Remove(CacheHelper.GetCacheKey(source));
            }

            /// <summary>
            /// Runs on the UI thread through Send; anything other than Yes cancels the token.
            /// </summary>
            private void ConfirmDelete(object state)
            {
                if (TaskDialogMessageBox.Show(dialog.Handle, query, Resources.CloudXplorer, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    token.Cancel();
                }
            }

            /// <summary>
            /// Adds inc items and incSize bytes to the dialog totals and turns a cancel pressed in
            /// the dialog into token cancellation.
            /// </summary>
            private void OnDiscoverProgress(ulong inc, ulong incSize)
            {
                context.Send(
                    delegate
                        {
                            dialog.TotalCount += inc;
                            dialog.TotalSize += incSize;

                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);
            }
        }

        private sealed partial class DeleteFilesOperation
        {
            /// <summary>
            /// All discovered items, including folders; InitializeDialog uses their count.
            /// </summary>
            public List<ICloudItem> workItems;
            /// <summary>
            /// Only shares and files, indexed by the parallel delete tasks.
            /// </summary>
            public List<ICloudItem> fileItems;
            public DeleteOperation owner;

            /// <summary>
            /// Must run on the UI thread after discovery, because it reads workItems. TotalValue of
            /// 100 makes Value a percentage.
            /// </summary>
            internal void InitializeDialog(object state)
            {
                owner.dialog.Mode = OperationMode.Run;
                owner.dialog.ShowsTimeRemaining = true;
                owner.dialog.DisplaysTargetPath = false;
                owner.dialog.TotalCount = (ulong)workItems.Count;
                owner.dialog.TotalValue = 100;
            }
        }

        #endregion

    }
}
