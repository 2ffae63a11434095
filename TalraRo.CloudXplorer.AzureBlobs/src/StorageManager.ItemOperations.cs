/*
 * Provides the blob-storage side of drag and drop, the capability checks the UI uses to enable
 * commands, and the copy, move, rename, delete and download operations. Drag packs selected items
 * into clipboard formats, and DropAsync reads them back and routes them to a service-side copy or
 * move, an upload of local paths, or a lazy upload of virtual files. The long operations show an
 * OperationsProgressDialog on the calling thread, run the work under Task.Run, and pass the
 * captured SynchronizationContext, the dialog handle and a cancellation token to worker overloads.
 * Non-cancellation errors put the dialog into ErrorsHalted and show a message box, and the dialog
 * is closed in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ionic.Zip;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    public partial class StorageManager : IStorageManager
    {

        #region IStorageManager Members
        /// <summary>
        /// Returns null, which refuses the drag, when nothing is selected or when any account or
        /// container is in the selection. Otherwise it offers the items themselves plus a file-drop
        /// list built by joining hdropTarget with each item name; for example, "C:\Temp" and
        /// "a.txt" give "C:\Temp\a.txt".
        /// </summary>
        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            if (items == null || items.Length == 0 || items.Any(x => x is AccountItem || x is ContainerItem))
            {
                return null;
            }

            // Both drop-effect formats are fixed to Copy as a 4-byte integer stream, whatever the
            // effects argument asks for.
            List<KeyValuePair<string, object>> retVal = new List<KeyValuePair<string, object>>()
            {
                new KeyValuePair<string, object>(typeof(ICloudItem[]).ToString(), items),                   
                new KeyValuePair<string, object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                new KeyValuePair<string, object>(CFSTR_DROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                new KeyValuePair<string, object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray())
            };

            // The download-only format is added when at least one selected item is a mounted item.
            if (items.Any(x => x is IMountItem))
            {
                retVal.Add(new KeyValuePair<string, object>(CFSTR_DOWNLOADONLY, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))));
            }

            return retVal.ToArray();
        }

        /// <summary>
        /// Only the first matching format is handled, in this order: in-app items, local file
        /// paths, then virtual file descriptors.
        /// </summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            if (dataObj == null) { throw new ArgumentNullException("dataObj"); }

            // The in-app format is tested first because Drag also puts a FileDrop list on its own
            // data objects, so an internal drop becomes a service-side copy or move rather than an
            // upload.
            if (dataObj.GetDataPresent(typeof (ICloudItem[])))
            {
                // copy or move intra-client
                ICloudItem[] items = dataObj.GetData(typeof (ICloudItem[])) as ICloudItem[];
                if (items != null && items.Length > 0)
                {
                    // If the effects contain Move, the operation is a move, even when Copy is also
                    // set.
                    await this.CopyMoveAsync(owner, items, target, effects.HasFlag(DragDropEffects.Move) ? StorageOperationType.Move : StorageOperationType.Copy);
                }
            }
            else if (dataObj.GetDataPresent(DataFormats.FileDrop))
            {
                // upload local items
                string[] hdropSources = dataObj.GetData(DataFormats.FileDrop) as string[];
                if (hdropSources != null && hdropSources.Length > 0)
                {
                    // For a container named "$root" (case-insensitive), directories are dropped
                    // from the list and only existing files are uploaded; if none remain, the drop
                    // does nothing.
                    if (target is ContainerItem && "$root".Equals(target.Name, StringComparison.OrdinalIgnoreCase))
                    {
                        hdropSources = hdropSources.Where(File.Exists).ToArray();
                        if (hdropSources.Length == 0)
                        {
                            return;
                        }
                    }

                    // Starts with no behavior flags; the flags are then added one by one.
                    UploadBehavior behavior = 0;
                    // When the drag source supports asynchronous transfer, the upload is marked
                    // Asynchronous and StartOperation tells the source that the transfer has
                    // begun.
                    if (DragDropHelper.IsAsync(dataObj))
                    {
                        behavior |= UploadBehavior.Asynchronous;
                        IAsyncOperation operation = DragDropHelper.GetAsync(dataObj);
                        if (operation != null)
                        {
                            operation.StartOperation(IntPtr.Zero);
                        }
                    }
                    if (effects.HasFlag(DragDropEffects.Move))
                    {
                        behavior |= UploadBehavior.Move;
                    }
                    await this.UploadAsync(owner, hdropSources, target, behavior, false);
                }
            }
            else if (dataObj.GetDataPresent("FileGroupDescriptorW")) // lazy download from external drag
            {
                // Any failure while reading descriptors or uploading is logged and swallowed, so a
                // bad external drop never throws to the caller.
                try
                {
                    MemoryStream memoryStream = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;
                    if (memoryStream != null)
                    {
                        // Descriptors whose FileAttributes value is zero or below are skipped.
                        var descriptors = DragDropHelper.EnumDescriptors(memoryStream).Where(x => x.FileAttributes > 0).ToArray();

                        if (descriptors.Length > 0)
                        {
                            IAsyncOperation operation = DragDropHelper.GetAsync(dataObj);
                            // The lazy upload runs only when the source exposes the
                            // async-operation interface; without it, nothing is uploaded.
                            if (operation != null)
                            {
                                operation.StartOperation(IntPtr.Zero);

                                await this.UploadAsync(owner, dataObj, descriptors, target);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        } 
        #endregion

        #region UI Support
        /// <summary>
        /// Only folders and blobs can be copied, and copying has no read-only check.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            return item is FolderItem || item is BlobItem;
        }

        /// <summary>
        /// A null item gets past the read-only check and is then rejected by the type test.
        /// </summary>
        public bool CanMove(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is FolderItem || item is BlobItem;
        }

        /// <summary>
        /// Unlike CanMove, this dereferences item without a null check. Mounted items follow their
        /// mount point's read-only flag, and anything else except an account, containers included,
        /// can be deleted.
        /// </summary>
        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return !(item is AccountItem);
        }

        /// <summary>
        /// Accounts pass this check because renaming an account only changes its display name in
        /// RenameAsync; containers can't be renamed.
        /// </summary>
        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return !(item is ContainerItem);
        }

        /// <summary>
        /// Hides properties only for items that are both mounted and containers.
        /// </summary>
        public bool CanShowProperties(ICloudItem item)
        {
            return !(item is IMountItem && item is ICloudContainerItem);
        }

        public bool SupportsSignatures()
        {
            return true;
        }

        public bool SupportsContainers()
        {
            return true;
        }

        /// <summary>
        /// A mount point is tested before a mounted item, so it uses its own read-only flag rather
        /// than asking for a mount point.
        /// </summary>
        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is IMountPoint)
            {
                return ! ((IMountPoint) item).IsReadOnly;
            }
            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return !(item is AccountItem);
        }

        /// <summary>
        /// Mounted non-container items can be copied without a read-only check; other items must be
        /// folders or blobs.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem)
            {
                return !(item is ICloudContainerItem);
            }

            return item is FolderItem || item is BlobItem;
        }

        public bool SupportsCut(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return item is FolderItem || item is BlobItem;
        }

        /// <summary>
        /// New containers can be created only directly under a writable account.
        /// </summary>
        public bool CanCreateNewContainer(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is AccountItem;
        }

        /// <summary>
        /// New folders go inside a container or a folder of a writable account.
        /// </summary>
        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is ContainerItem || item is FolderItem;
        } 
        #endregion
        
        #region Storage Operations

        #region Copy/Move

        /// <summary>
        /// Thin wrapper that runs the shared copy/move path with the Copy operation type.
        /// </summary>
        public async Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            await this.CopyMoveAsync(owner, items, target, StorageOperationType.Copy);
        }

        /// <summary>
        /// Expects a non-empty items array; the first item decides the source path shown and
        /// whether the transfer crosses accounts.
        /// </summary>
        private async Task CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, StorageOperationType operationType)
        {
            #region Show Dialog
            // For a rename the item itself is the source shown; otherwise its parent is. For
            // example, copying blob "a/b.txt" shows folder "a" as the source.
            ICloudItem source = operationType == StorageOperationType.Rename ? items[0] : items[0].GetParent();

            // Cross-account is decided from the first item only and is handed to every worker call
            // below.
            bool crossAccount = !target.StorageAccount.Equals(items[0].StorageAccount);

            var dialog = new OperationsProgressDialog
            {
                Mode = OperationMode.Run,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))
            };

            switch (operationType)
            {
                case StorageOperationType.Copy:
                    dialog.Action = OperationAction.Copying;
                    break;
                case StorageOperationType.Move:
                    dialog.Action = OperationAction.Moving;
                    break;
                case StorageOperationType.Rename:
                    dialog.Action = OperationAction.Renaming;
                    break;
            }

            dialog.ResetTimer();
            // The dialog is shown before any work starts so its handle exists for the worker
            // calls.
            dialog.ShowDialog(new Win32Window(owner));
            var handleRef = dialog.HandleRef;

            #endregion
            
            var token = new System.Threading.CancellationTokenSource();
            // Captured here on the calling thread, because inside Task.Run the current context
            // would be the thread pool's.
            var context = System.Threading.SynchronizationContext.Current;

            try
            {
                await Task.Run(async () =>
                {
                    if (operationType != StorageOperationType.Rename)
                    {
                        // The first pass takes the source's file name and returns a map of
                        // CloudTransferBLOB entries. With exactly one entry, it is finished only
                        // if not already Completed; with several, each entry's root is processed
                        // in turn.
                        var requestStreamResult = await CopyMoveAsync(null, items, target, Path.GetFileName(source.Name), context, handleRef, token.Token, operationType, crossAccount);

                        if (requestStreamResult.Value.Count == 1)
                        {
                            CloudTransferBLOB rootItem = requestStreamResult.Value.Values.First();
                            if (!rootItem.Completed)
                            {
                                await CopyMoveAsync(context, handleRef, token.Token, rootItem, items[0].GetParent().StorageAccount, crossAccount);
                            }
                        }
                        else
                        {
                            foreach (CloudTransferBLOB item in requestStreamResult.Value.Values)
                            {
                                await CopyMoveAsync(context, handleRef, token.Token, item.root, items[0].GetParent().StorageAccount, crossAccount);
                            }
                        }

                        // A move is a full copy followed by deleting the sources, so the sources
                        // are deleted only after every transfer above has returned without
                        // throwing.
                        if (operationType == StorageOperationType.Move)
                        {
                            await this.DeleteAsync(handleRef, items, true, token.Token);
                        }
                    }
                    else
                    {
                        // A rename runs the transfer as a Move under the source's full name and
                        // then deletes the originals.
                        var requestStreamResult = await CopyMoveAsync(null, items, target, source.Name, context, handleRef, token.Token, StorageOperationType.Move, crossAccount);
                        await this.DeleteAsync(handleRef, items, true, token.Token);
                    }
                }, token.Token);
            }
            catch (Exception ex)
            {
                // Cancellation ends the operation silently; any other error halts the dialog timer
                // and is reported over the dialog.
                if (!ex.IsCanceled())
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // The token is disposed only after the Task.Run work has finished or failed, so
                // workers never see a disposed source.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
        #endregion

        #region Delete

        /// <summary>
        /// Deletes without confirmation or a progress dialog, handling only ICloudBlobItem entries,
        /// in parallel with TaskHelper.Dop as the degree of parallelism.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items != null)
            {
                var fileItems = items.OfType<ICloudBlobItem>().ToArray();
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, fileItems.Length), TaskHelper.Dop, async (idx) =>
                {
                    var item = fileItems[idx];
                    // Items that fail CanDelete are skipped quietly, and a failed delete is logged
                    // without stopping the other items.
                    if (this.CanDelete(item))
                    {
                        Blob blob = ((BlobItem)item).Blob;
                        try
                        {
                            await blob.DeleteAsync();
                            // Deleting a placeholder blob refreshes the parent's children; any
                            // other blob is reported as deleted itself.
                            if (blob.IsPlaceholder)
                            {
                                NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, item.GetParent());
                            }
                            else
                            {
                                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Exception(ex);
                        }
                    }
                }, System.Threading.CancellationToken.None);
            }
        }
        /// <summary>
        /// Requires a non-empty items array. The user must answer Yes before anything is deleted,
        /// and any other answer returns with no changes.
        /// </summary>
        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            string query;

            #region Localize confirm delete message
            // The confirmation text is built and asked before deleting.
            if (items.Length > 1)
            {
                // With several items, the message shows only the count; for example, three items
                // format DeleteMultipleItems with 3.
                query = string.Format(Resources.DeleteMultipleItems, items.Length);
            }
            else
            {
                ICloudItem behindItem = items[0];
                if (behindItem is ContainerItem)
                {
                    query = string.Format(Resources.DeleteContainer, behindItem.Name);
                }
                else if (behindItem is FolderItem)
                {
                    query = string.Format(Resources.DeleteFolder, behindItem.Name);
                }
                else
                {
                    query = string.Format(Resources.DeleteBlob, behindItem.Name);
                }
            } 
            #endregion
            if (TaskDialogMessageBox.Show(new Win32Window(owner), query, Resources.CloudXplorer, MessageBoxButtons.YesNo,
                                          MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }

            // The parent of the first item is shown as the source; when that parent is an account,
            // the Root resource text is shown instead of a path.
            ICloudItem source = items[0].GetParent();
            var context = System.Threading.SynchronizationContext.Current;

            using (var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Deleting,
                Mode = OperationMode.Run,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, source is AccountItem ? Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))
            })
            {
                dialog.ResetTimer();
                dialog.ShowDialog(new Win32Window(owner));
                var handleRef = dialog.HandleRef;

                var token = new System.Threading.CancellationTokenSource();
                try
                {
                    await Task.Run(async () =>
                    {
                        // Passes the captured context, the dialog handle and the token, so the
                        // worker overload can report progress to the dialog.
                        await this.DeleteAsync(context, handleRef, items, allowUndo, includeHidden, token.Token);
                    }, token.Token);
                }
                catch (Exception ex)
                {
                    if (!ex.IsCanceled())
                    {
                        dialog.Mode = OperationMode.ErrorsHalted;
                        dialog.SuspendTimer();
                        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                }
                finally
                {
                    token.Dispose();
                    dialog.CloseDialog();
                }
            }
        }

        #endregion

        #region Rename

        /// <summary>
        /// Returns true only for an account rename. Folder and blob renames return false even when
        /// they succeed.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }

            // Renaming an account only changes its display name and saves the account list on a
            // background thread; no storage data changes.
            if (item is AccountItem)
            {
                ((AccountItem)item).StorageAccount.AccountInfo.DisplayName = newName;

                await Task.Run(() => IoC.Resolve<IAccountManager>().Save());

                return true;
            }
            if (item is FolderItem)
            {
                Folder folder = ((FolderItem)item).Folder;
                // The new folder reference sits beside the old one, under its parent folder or
                // directly under the container.
                Folder folderCopy = folder.Parent == null ? folder.Container.GetFolderReference(newName) : folder.Parent.GetFolderReference(newName);
                // The new folder is announced as created before the transfer so it appears in
                // views while items are moved into it.
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folderCopy));
                await this.CopyMoveAsync(owner, new[] { item }, new FolderItem(folderCopy), StorageOperationType.Rename);
            }
            else
            {
                Blob blob = ((BlobItem)item).Blob;
                // The copy keeps the original blob type and sits beside the original, under the
                // same parent folder or the container.
                Blob blobCopy = blob.Parent == null ? blob.Container.GetBlobReference(blob.Properties.BlobType, newName) : blob.Parent.GetBlobReference(blob.Properties.BlobType, newName);

                ICloudItem source = item.GetParent();
                var context = System.Threading.SynchronizationContext.Current;

                using (var dialog = new OperationsProgressDialog
                {
                    Action = OperationAction.Renaming,
                    Mode = OperationMode.Run,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                    TotalCount = 1,
                    TotalSize = (ulong)blob.Properties.Length,
                })
                {
                    dialog.ShowDialog(new Win32Window(owner));

                    var token = new System.Threading.CancellationTokenSource();
                    try
                    {
                        await Task.Run(async () =>
                        {
                            // Order matters here: the new blob is copied from the old one on the
                            // service (content, properties and metadata), and only then is the
                            // original deleted, so a failure before the delete leaves the source
                            // in place.
                            await blobCopy.CopyFromAsync(blob);
                            // Waits for the service-side copy to finish before the delete, because
                            // the copy can still be pending after CopyFromAsync returns.
                            await WaitForCopyAsync(blobCopy, token.Token);

                            await blob.DeleteAsync();

                            // Send runs the progress update synchronously on the captured context;
                            // with no context, the dialog counters are not updated.
                            context?.Send(_ => { dialog.Count = 1; dialog.Size = (ulong)blob.Properties.Length; }, null);
                            // Views replace the old item with the new blob item instead of getting
                            // separate delete and create events.
                            NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, item, new BlobItem(blobCopy));
                        }, token.Token);
                    }
                    catch (Exception ex)
                    {
                        if (!ex.IsCanceled())
                        {
                            dialog.Mode = OperationMode.ErrorsHalted;
                            dialog.SuspendTimer();
                            TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    finally
                    {
                        token.Dispose();
                        dialog.CloseDialog();
                    }
                }
            }

            return false;
        }
        #endregion

        #region Download
        /// <summary>
        /// Writes the blob content to the given stream. Mounted items use their own download,
        /// gzip-encoded blobs are decompressed, and all others are copied as stored.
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
            // The progress position is ignored, and the adapter returns the callback's result, or
            // false when there is no callback.
            Func<long, bool> func = _ => callback != null && callback();
            if (item is IMountItem)
            {
                // Progress is reported through a wrapper stream, which is disposed once the
                // mounted download ends.
                using (var wrapper = new ProgressAwareStream(stream, func))
                {
                    await ((IMountItem)item).DownloadAsync(wrapper);
                }
            }
            else
            {
                Blob blob = ((BlobItem)item).Blob;
                if ("gzip".Equals(blob.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
                {
                    // GetTempFileName already creates an empty file, which is why the stream below
                    // opens it with FileMode.Open.
                    string tempFileName = Path.GetTempFileName();
                    try
                    {
                        using (var gzipStream = new FileStream(tempFileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                        {
                            await blob.GetAsync(gzipStream, null, func);
                            // The temporary file is rewound so decompression reads from the start
                            // of the downloaded data.
                            gzipStream.Seek(0, SeekOrigin.Begin);
                            using (var gzip = new System.IO.Compression.GZipStream(gzipStream, System.IO.Compression.CompressionMode.Decompress))
                            {
                                await gzip.CopyToAsync(stream);
                            }
                        }
                    }
                    finally
                    {
                        // The temporary file is deleted even when the download or decompression
                        // throws.
                        FileHelper.Delete(tempFileName);
                    }
                }
                else
                {
                    // Blobs without gzip encoding go straight to the caller's stream with the same
                    // progress callback.
                    await blob.GetAsync(stream, null, func);
                }
            }
        }

        #endregion
        #endregion
    }
}
