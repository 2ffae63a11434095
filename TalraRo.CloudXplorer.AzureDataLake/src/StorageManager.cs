/*
 * Implements the Azure Data Lake storage manager: capability checks, URI and path formatting,
 * listing, properties and drag-and-drop, plus the long-running delete, upload and download
 * operations. Each long operation follows one pattern. It opens an OperationsProgressDialog in
 * preflight mode, runs the work inside Task.Run, and sends dialog updates and prompts to the
 * captured SynchronizationContext with Send. A single CancellationTokenSource can be cancelled by
 * the dialog, the prompts or the progress callbacks. Per-item work runs concurrently through
 * ParallelHelper.ForEachAsync, with a ParallelState that gathers byte progress by item index.
 * DropAsync routes dropped paths to the path-based upload and virtual files to the data-object
 * upload.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Azure.DataLake.Mount;
using TalraRo.CloudXplorer.Azure.DataLake.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using ICloudFolderItem = TalraRo.CloudXplorer.Common.Storage.ICloudFolderItem;
using File = TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.File;
using IDataObject = System.Windows.Forms.IDataObject;
using FORMATETC = System.Runtime.InteropServices.ComTypes.FORMATETC;
using STGMEDIUM = System.Runtime.InteropServices.ComTypes.STGMEDIUM;
using DVASPECT = System.Runtime.InteropServices.ComTypes.DVASPECT;
using TYMED = System.Runtime.InteropServices.ComTypes.TYMED;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// The metadata tags this export with the AzureDataLake account type, which is the key the
    /// class itself uses elsewhere when it calls IoC.Resolve&lt;IStorageManager&gt;(type).
    /// NonShared gives each import its own instance.
    /// </summary>
    [Export(typeof (IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class StorageManager : IStorageManager
    {
        /// <summary>
        /// Drag publishes all three formats. GetDragDropEffects refuses any drop that carries
        /// CFSTR_DOWNLOADONLY or an ICloudItem[] payload, so items dragged out of this view cannot
        /// be dropped back into it.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        /// <summary>
        /// Copying and moving between cloud locations are reported as unsupported. The matching
        /// CopyAsync only returns a completed task.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            return false;
            }

        public bool CanMove(ICloudItem item)
        {
            return false;
            }

        /// <summary>
        /// The account-wide read-only flag is checked first and overrides everything else. Mount
        /// items follow the read-only flag of their mount point, account roots can never be
        /// deleted, and any other item can.
        /// </summary>
        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountItem)
                return !((IMountItem) item).GetMountPoint().IsReadOnly;

            return !(item is AccountItem);
        }

        /// <summary>
        /// Unlike CanDelete, account roots pass this check. For them, RenameAsync changes the
        /// account's display name rather than anything in storage.
        /// </summary>
        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
                return false;

            return !(item is IMountItem) || !((IMountItem) item).GetMountPoint().IsReadOnly;
            }

        /// <summary>
        /// Returns false only for an item that is both a mount item and a container item.
        /// ShowProperties opens nothing unless every selected item passes this test.
        /// </summary>
        public bool CanShowProperties(ICloudItem item)
        {
            return !(item is IMountItem) || !(item is ICloudContainerItem);
            }

        public bool SupportsSignatures()
        {
            return false;
            }

        public bool SupportsContainers()
        {
            return false;
            }

        /// <summary>
        /// A null item is allowed: the read-only check is guarded, both type tests fail, and the
        /// method returns true. Mount points are judged by their own flag before the more general
        /// mount-item branch.
        /// </summary>
        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountPoint)
                return !((IMountPoint)item).IsReadOnly;

            return !(item is IMountItem) || !((IMountItem) item).GetMountPoint().IsReadOnly;
            }

        /// <summary>
        /// There is no read-only check here, so read-only accounts still allow copying. Mount
        /// containers and account roots are excluded.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem)
                return !(item is ICloudContainerItem);

            if (item is AccountItem)
                return false;

            return true;
            }

        /// <summary>
        /// Works like SupportsPaste, except that account roots are refused. A null item passes the
        /// guard and ends in the final true.
        /// </summary>
        public bool SupportsCut(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountItem)
                return !((IMountItem) item).GetMountPoint().IsReadOnly;

            if (item is AccountItem)
                return false;

            return true;
            }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            return false;
            }

        /// <summary>
        /// Only an account root or a folder can hold a new folder. A null item fails both type
        /// tests and returns false.
        /// </summary>
        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is AccountItem || item is FolderItem;
        }

        /// <summary>
        /// Always null, in line with SupportsSignatures returning false.
        /// </summary>
        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            return null;
            }

        /// <summary>
        /// Account roots give the account base URI, and folders and files give their URI unescaped.
        /// A mount item gives its mount point's URI (found by recursion) followed by its own path.
        /// Any other type falls through to the FileItem cast.
        /// </summary>
        public string GetUri(ICloudItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (item is AccountItem)
                return ((AccountItem) item).StorageAccount.AccountInfo.BaseUri.ToString();

            if (item is FolderItem)
                return Uri.UnescapeDataString(((FolderItem) item).Folder.Uri);

            if (item is IMountItem)
                {
                var mountItem = (IMountItem) item;

                // Example: a mount point whose URI ends in "/pack.zip" and a MountInfo.Path of
                // "docs/" produce ".../pack.zip/docs". The trailing slash is trimmed first so that
                // no "//" appears.
                return string.Format("{0}/{1}",
                    GetUri(mountItem.GetMountPoint()),
                    Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
                }

            return Uri.UnescapeDataString(((FileItem) item).File.Uri);
        }

        /// <summary>
        /// Differs from GetAbsolutePath in two ways. Files return File.Path here but
        /// Properties.Name there, and there is no hand-off for items from other account types.
        /// </summary>
        public string GetPath(ICloudItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (item is AccountItem)
                return Properties.Resources.Root;

            if (item is FolderItem)
                return ((FolderItem) item).Folder.Properties.Name.TrimEnd(
                    '/');

            if (item is IMountItem)
                return ((IMountItem) item).MountInfo.Path.TrimEnd('/');

            return ((FileItem) item).File.Path;
        }

        /// <summary>
        /// A FileItem is made relative to the given parent, or to its own parent when none is
        /// given. Anything else is cast to MountBlobItem, which gives just its mount name when
        /// there is no parent.
        /// </summary>
        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            if (item is FileItem)
                return ((FileItem) item).GetRelativePath(parent ?? item.GetParent());

            var mountBlobItem = (MountBlobItem) item;

            if (parent == null)
                return mountBlobItem.MountInfo.Name;

            return mountBlobItem.GetRelativePath(parent);
        }

        /// <summary>
        /// Only FolderItem has a relative path. Other folder types, such as mount folders, return
        /// null.
        /// </summary>
        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            if (item is FolderItem)
                return ((FolderItem) item).GetRelativePath(parent ?? item.GetParent());

            return null;
        }

        /// <summary>
        /// Items whose account belongs to another storage type are handed to that type's manager.
        /// This lets the progress dialogs format any target or source through this one call.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (item.StorageAccount.Type != StorageAccountType.AzureDataLake)
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetAbsolutePath(item);

            if (item is AccountItem)
                return Properties.Resources.Root;

            if (item is FolderItem)
                return ((FolderItem) item).Folder.Properties.Name.TrimEnd('/');

            if (item is IMountItem)
                return ((IMountItem) item).MountInfo.Path.TrimEnd('/');

            return ((FileItem) item).File.Properties.Name;
        }

        /// <summary>
        /// Task.WhenAll with no arguments returns an already completed task, so these two
        /// operations finish at once and do nothing.
        /// </summary>
        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return Task.WhenAll();
            }

        public Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            return Task.WhenAll();
            }

        /// <summary>
        /// Expects a non-empty array: items[0] picks the confirmation wording and the parent that
        /// every relative name and the cache invalidation are based on. Flow: show the dialog,
        /// confirm on the UI thread, delete in parallel, then drop the parent's cache entry.
        /// </summary>
        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            string query;

            // With several items the text only shows the count. A single item gets folder or file
            // wording with its name.
            if (items.Length > 1)
                query = string.Format(
                        Properties.Resources.DeleteMultipleItems, items.Length);
            else
                {
                var item = items[0];

                if (item is FolderItem)
                    query = string.Format(Properties.Resources.DeleteFolder, item.Name);
                else
                    query = string.Format(Properties.Resources.DeleteFile, item.Name);
                }

            // Every dialog path and relative name below, and the cache key removed at the end,
            // come from this parent of the first item.
            var source = items[0].GetParent();
            // Captured on the calling thread so that the worker can reach the dialog through Send,
            // which runs each callback on that context and waits for it to finish.
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog
                {
                Action = OperationAction.Deleting,
                Mode = OperationMode.Preflight,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}",
                    source.StorageAccount.AccountInfo,
                    source is AccountItem
                        ? Properties.Resources.Root
                        : IoC.Resolve<IStorageManager>(
                            source.StorageAccount.Type).GetAbsolutePath(
                            source)),
                };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // One source serves the whole run. A "No" answer or the dialog's cancel button cancels
            // it. The catch block reads IsCancellationRequested to keep a cancelled run from
            // showing an error box.
            var token = new CancellationTokenSource();

            try
                {
                await Task.Run(async () =>
                    {
                    // The question is asked inside the worker but runs on the UI thread, owned by
                    // the progress dialog. No deletion starts until it is answered, and any answer
                    // but Yes cancels before the parallel loop.
                    context.Send(_ =>
                        {
                        if (TaskDialogMessageBox.Show(
                                dialog.Handle,
                                query,
                                Properties.Resources.CloudXplorer,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                            token.Cancel();
                            }
                        }, null);

                    // This throws OperationCanceledException when the user declined. The deletions
                    // below then run with TaskHelper.Dop concurrency, one index per item.
                    token.Token.ThrowIfCancellationRequested();

                    // Create work tasks.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length),
                        TaskHelper.Dop, async index =>
                        {
                        var item = items[index];

                        // Folders use the folder overload of GetRelativePath. Every other item
                        // goes through the FileItem cast into the blob overload.
                        var relativeName = item is FolderItem
                            ? GetRelativePath((FolderItem) item, source)
                            : GetRelativePath((FileItem) item, source);

                        context.Send(_ =>
                            {
                            // Shows "<root>:name" for account roots. Otherwise the parent's name
                            // is shortened by FormatEllipsis(10) before the relative name.
                            dialog.ItemPath = string.Format("{0}:{1}",
                                source is AccountItem
                                    ? Properties.Resources.Root
                                    : source.Name.FormatEllipsis(10),
                                relativeName);

                            // Size adds each started item's size, with a missing size counted as
                            // 0. Value is an integer percent of items started. Example: with 3
                            // items, the second gives 2*100/3 = 66.
                            dialog.Size += (ulong) item.Size.GetValueOrDefault();
                            dialog.Count++;

                            dialog.Value = (dialog.Count*100)/(ulong) items.Length;

                            // Cancelling in the dialog is noticed when the next item reports. The
                            // throw below then stops this worker before it deletes.
                            if (dialog.IsCancelled)
                                token.Cancel();
                            }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Folders and files are removed through their own DeleteAsync. A failure
                        // leaves the loop and reaches the outer catch, so no later Cache.Remove
                        // happens.
                        if (item is FolderItem)
                            await ((FolderItem) item).Folder.DeleteAsync();
                        else
                            await ((FileItem) item).File.DeleteAsync();

                        // Both branches of the conditional raise ItemDeleted, so every deleted
                        // item sends the same notification.
                        NotificationManager.ChangeNotify((item is FileItem)
                            ? NotificationEvent.ItemDeleted
                            : NotificationEvent.ItemDeleted, item);
                        }, token.Token);

                    // Runs only after every deletion has completed without an exception. It
                    // removes the cached entry for the parent so that the next listing of it is
                    // not served from the cache.
                    Cache.Remove(CacheHelper.GetCacheKey(source));
                    }, token.Token);
                }
            catch (Exception exc)
                {
                // Errors are reported only when nothing requested cancellation. Cancellation,
                // whether by declining, the dialog or a callback, ends silently. The dialog
                // switches to its halted mode while the box is up.
                if (!token.IsCancellationRequested)
                    {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    }
                }
            finally
                {
                // Runs on every path: the token is disposed, then the dialog is closed and
                // disposed.
                token.Dispose();
                    dialog.CloseDialog();
                dialog.Dispose();
                }
            }

        /// <summary>
        /// Account roots get a new display name, and the whole account list is saved on a worker
        /// thread. This is the only branch that returns true. Folder and file renames end at the
        /// final return false whatever their outcome.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // An empty string is refused the same way as null.
            if (string.IsNullOrEmpty(newName))
                throw new ArgumentNullException("newName");

            if (item is AccountItem)
                {
                ((AccountItem) item).StorageAccount.AccountInfo.DisplayName = newName;

                await Task.Run(() => IoC.Resolve<IAccountManager>().Save());

                return true;
                }

            if (item is FolderItem)
                {
                var folder = ((FolderItem) item).Folder;

                try
                    {
                    // Renaming yields a new reference. Views get the old item as deleted and a new
                    // wrapper as created. A null reference sends no notifications.
                    var reference = await Task.Run(async () => await folder.RenameAsync(newName));

                    if (reference != null)
                        {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated,
                            new FolderItem(reference));
                        }
                    }
                catch (Exception exc)
                    {
                    // Rename errors are shown and then swallowed. The box uses the application
                    // owner because no progress dialog exists here.
                    TaskDialogMessageBox.Show(
                        ApplicationHelper.Owner,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    }
                }
            else if (item is FileItem)
                {
                // Same sequence as the folder branch, producing a new FileItem from the renamed
                // reference.
                var file = ((FileItem) item).File;

                try
                    {
                    var reference = await Task.Run(async () => await file.RenameAsync(newName));

                    if (reference != null)
                        {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated,
                            new FileItem(reference));
                        }
                    }
                catch (Exception exc)
                    {
                    TaskDialogMessageBox.Show(
                        ApplicationHelper.Owner,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    }
                }
            
            return false;
            }

        /// <summary>
        /// Forwards the single local path to the path-based upload, targeting the blob's parent
        /// folder. The uploaded name comes from the local file name, not from targetBlob.
        /// targetBlob travels as the state argument, which that overload does not read.
        /// </summary>
        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob,
            UploadBehavior behavior, object state)
        {
            if (string.IsNullOrEmpty(item))
                throw new ArgumentNullException("item");

            if (targetBlob == null)
                throw new ArgumentNullException("targetBlob");

            return UploadAsync(owner, new[]{item}, targetBlob.GetParent(), behavior, targetBlob);
        }

        /// <summary>
        /// Uploads virtual files described by FileGroupDescriptorW. Content for descriptor i is
        /// fetched with lindex i, so the items array must keep the descriptors' original order.
        /// Each file is copied to a temporary file and then uploaded from that path.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, IDataObject dataObj, FileDescriptor[] items, ICloudItem target)
        {
            const bool forceOverwrite = false;

            // GetData with a FORMATETC needs the COM IDataObject interface. The cast throws
            // InvalidCastException if the WinForms object does not implement it.
            var comDataObj = (System.Runtime.InteropServices.ComTypes.IDataObject) dataObj;
            var context = SynchronizationContext.Current;

            // Gives the dialog a source to display. It is also used to build a shell item for each
            // descriptor's relative name.
            var source = comDataObj.GetOperationSource();

            var dialog = new OperationsProgressDialog
                {
                Action = OperationAction.Uploading,
                Mode = OperationMode.Preflight,
                TargetPath = string.Format("{0}:{1}",
                    target.StorageAccount.AccountInfo,
                    IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                Source = source,
                };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
                {
                await Task.Run(async () =>
                    {
                    // Both flags are shared by all parallel workers. They change only inside Send
                    // callbacks on the UI thread, after a prompt has been answered.
                    var skipAll = false;
                    var overwriteAll = forceOverwrite;

                    long itemsSoFar = 0;
                    // The expected total excludes directory descriptors. Workers may correct it
                    // later with Interlocked.Add once real stream lengths are known.
                    // CompareExchange(ref x, 0, 0) is used as an atomic read of it.
                    long totalBytes = items.Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory)).Sum(x => x.Size);

                    context.Send(_ =>
                        {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;

                        dialog.TotalValue = 100;
                        dialog.TotalCount = (ulong) items.Count(x => !x.FileAttributes.HasFlag(FileAttributes.Directory));
                        dialog.TotalSize = (ulong) totalBytes;
                        }, null);

                    token.Token.ThrowIfCancellationRequested();

                    // Progress sink for ParallelState: completed is the aggregate byte count. Its
                    // return value tells the caller whether the run has been cancelled.
                    Func<long, bool> callback = completed =>
                        {
                        context.Send(_ =>
                            {
                            var tb = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                            if (tb > 0)
                                {
                                dialog.TotalSize = (ulong) tb;
                                // The tb > 0 guard avoids dividing by zero when every descriptor
                                // reports size 0. Example: 50,000,000 of 200,000,000 bytes gives
                                // Value 25.
                                dialog.Value = (ulong) (completed*100)/(ulong) tb;
                                }
                            dialog.Size = (ulong) completed;
                            dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                                token.Cancel();
                            }, null);

                        return token.IsCancellationRequested;
                    };

                    // One progress slot per descriptor index, matching the range the parallel loop
                    // runs over.
                    var state = new ParallelState(items.Length, callback);

                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, async index =>
                        {
                        var fi = items[index];

                        // Directory descriptors fetch no content. They only produce a target
                        // folder reference and a created notification, and they return before any
                        // count or progress update.
                        if (fi.FileAttributes.HasFlag(FileAttributes.Directory))
                            {
                            var folder = FileHelper.GetTargetFolder(target, fi.FileName);

                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated,
                                new FolderItem(folder));

                            return;
                            }

                        // The target file sits under target, named after the descriptor's relative
                        // name as adjusted by FileHelper.AdjustFileName.
                        var targetFile = FileHelper.GetTargetFile(target, FileHelper.AdjustFileName(fi.FileName));

                        // Before each transfer the dialog shows the source shell item and the
                        // target path, and the percent is recomputed from ParallelState's
                        // aggregate bytes against the current total.
                        context.Send(_ =>
                            {
                            dialog.Item = source.CreateShellItemFromRelativeName(fi.FileName);
                            dialog.TargetPath = string.Format("{0}:{1}",
                                target.Name,
                                GetRelativePath(new FileItem(targetFile), target));

                            var tb = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                            if (tb > 0)
                                {
                                dialog.TotalSize = (ulong) tb;
                                dialog.Value = (ulong) (state.TotalBytes*100)/(ulong) tb;
                                }

                            dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                                token.Cancel();
                            }, null);

                        token.Token.ThrowIfCancellationRequested();

                        try
                            {
                            // If the file already exists. Ask if we should overwrite it.
                            if (!overwriteAll && await targetFile.ExistsAsync())
                                {
                                var skip = false;

                                if (!skipAll)
                                    {
                                    // The lock lets only one worker at a time reach the prompt.
                                    // The re-check inside the callback skips the question when an
                                    // earlier answer covered all items while this worker waited.
                                    lock (context)
                                        {
                                        context.Send(_ =>
                                            {
                                            if (token.IsCancellationRequested | overwriteAll | skipAll)
                                                return;

                                            bool applyToAll;

                                            // Cancel cancels the run, Ignore skips this file, and
                                            // any other result means overwrite. Example: Ignore
                                            // with applyToAll gives skipAll true and overwriteAll
                                            // false.
                                            switch (TaskDialogHelper.RequestOverwriteItem(dialog.Handle, targetFile.Name, out applyToAll))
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

                                // A skipped file counts as finished and is credited with its full
                                // descriptor size, so the percent can still reach 100.
                                if (skip | skipAll)
                                    {
                                    Interlocked.Increment(ref itemsSoFar);

                                    if (state.SetProgress(index, fi.Size))
                                        token.Cancel();

                                    return;
                                    }
                                }

                            // Requests the FileContents format for this descriptor's index, in
                            // either an HGLOBAL or an IStream medium.
                            var format = new FORMATETC
                                {
                                cfFormat = (short) DataFormats.GetFormat("FileContents").Id,
                                dwAspect = DVASPECT.DVASPECT_CONTENT,
                                lindex = index,
                                tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                                };

                            STGMEDIUM medium;
                            // The medium is freed by ReleaseStgMedium in the finally below on
                            // success and on failure.
                            comDataObj.GetData(ref format, out medium);

                            try
                                {
                                // Anything but an HGLOBAL or IStream medium is treated as an error
                                // for this item.
                                if (!medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL)
                                    && !medium.tymed.HasFlag(TYMED.TYMED_ISTREAM))
                                    throw new ApplicationException("Unknown storage medium.");

                                // GetTempFileName creates an empty file. It is reopened read/write
                                // with FileShare.Read, so the upload can open the same path for
                                // reading while this handle stays open.
                                var stream = new FileStream(Path.GetTempFileName(),
                                    FileMode.Open, FileAccess.ReadWrite,
                                    FileShare.Read);

                                // The medium is read through the COM IStream Read signature. That
                                // call writes the byte count to an unmanaged int, which is why
                                // pcbRead is allocated with AllocCoTaskMem.
                                var stm = medium.GetStream();

                                try
                                    {
                                    // Copy file info to a temporary file
                                    var buffer = new byte[65536];

                                    var pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof (int)));

                                    try
                                        {
                                        int bytesRead;

                                        // The loop goes on while each read fills the whole 64 KiB
                                        // buffer and stops after the first shorter read. Example:
                                        // 150,000 bytes reads 65,536, 65,536, then 16,928 and
                                        // ends.
                                        do
                                            {
                                            stm.Read(buffer, buffer.Length, pcbRead);

                                            bytesRead = Marshal.ReadInt32(pcbRead);

                                            if (bytesRead > 0)
                                                await stream.WriteAsync(buffer, 0, bytesRead);

                                            } while (bytesRead >= buffer.Length);
                                        }
                                    finally
                                        {
                                        Marshal.FreeCoTaskMem(pcbRead);
                                        }

                                    // Flushed and rewound so that Length is final and the file is
                                    // complete on disk before it is uploaded by name.
                                    await stream.FlushAsync();

                                    stream.Position = 0;

                                    // When the real length differs from the descriptor size, the
                                    // shared total shifts by the difference. Example: a descriptor
                                    // of 0 and a stream of 1,000 add 1,000.
                                    if (fi.Size != stream.Length)
                                        Interlocked.Add(ref totalBytes, stream.Length - fi.Size);

                                    // Uploads from the temporary file's path. Per-chunk progress
                                    // goes into this index's ParallelState slot.
                                    await targetFile.PutAsync(stream.Name, stream.Length,
                                        bytesUploaded => state.SetProgress(index, bytesUploaded));

                                    // Success counts the file here and returns early, so the
                                    // shared tail after the catch does not count it a second time.
                                    Interlocked.Increment(ref itemsSoFar);

                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                                    return;
                                    }
                                finally
                                    {
                                    // Releases the COM stream, then closes and deletes the
                                    // temporary file, even when the copy or upload fails.
                                    if (stm != null)
                                        Marshal.ReleaseComObject(stm);

                                    // Delete the temporary file.
                                    stream.Close();

                                    FileHelper.Delete(stream.Name);
                                    }
                                }
                            finally
                                {
                                DragDropHelper.ReleaseStgMedium(ref medium);
                                }
                            }
                        catch (Exception exc)
                            {
                            // Cancellation-type errors cancel the token and leave at once. With
                            // several descriptors the user can choose to continue. A single
                            // descriptor rethrows to the outer catch.
                            Log.Exception(exc);

                            if (ExceptionHelper.IsCanceled(exc))
                                {
                                token.Cancel();
                                token.Token.ThrowIfCancellationRequested();
                                }

                            // Prompt to confirm if there are multiple files.
                            if (items.Length > 1)
                                {
                                // Prompts are serialised like the overwrite question. The dialog
                                // shows a halted state while asking and returns to run mode
                                // afterwards. Any answer but Yes cancels.
                                lock (context)
                                    {
                                    context.Send(_ =>
                                        {
                                        if (token.IsCancellationRequested)
                                            return;

                                        dialog.Mode = OperationMode.ErrorsHalted;
                                        dialog.SuspendTimer();

                                        if (TaskDialogMessageBox.Show(
                                            dialog.Handle,
                                            string.Format(Properties.Error.Continue,
                                                ExceptionHelper.GetExceptionMessage(exc), targetFile.Path),
                                            Properties.Resources.CloudXplorer,
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Error) != DialogResult.Yes)
                                            token.Cancel();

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

                        // Reached after an error the user chose to continue past. The failed file
                        // still counts as finished and its size is credited.
                        Interlocked.Increment(ref itemsSoFar);

                        state.SetProgress(index, fi.Size);
                        }, token.Token);
                    }, token.Token);
                }
            catch (Exception exc)
                {
                if (!token.IsCancellationRequested)
                    {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    }
                }
                finally
                {
                // Ends the asynchronous drag operation that DropAsync started, reporting Copy.
                // This runs whether the upload succeeded, failed or was cancelled.
                var @async = dataObj.GetAsync();

                if (async != null)
                    async.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);

                token.Dispose();
                    dialog.CloseDialog();
                dialog.Dispose();
                }
            }

        /// <summary>
        /// Uploads local files and directories. Without the Asynchronous flag it blocks the caller
        /// but keeps pumping messages until the worker finishes. With it, the task is simply
        /// awaited.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target,
            UploadBehavior behavior, object state)
        {
            var forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);
            var context = SynchronizationContext.Current;
            // The event exists only in synchronous mode, where the wait loop below watches it.
            var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);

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

            try
                {
                var task = Task.Run(async () =>
                    {
                    try
                        {
                        var skipAll = false;
                        var overwriteAll = forceOverwrite;

                        // Determine how many items there are and how big they are.
                        var parentDirectory =
                            Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                        // DiscoverFiles walks directories recursively and reports running totals.
                        // It returns null only when this callback reports cancellation, which the
                        // throw below turns into an exit.
                        var workItems = DiscoverFiles(items,
                            (totalCount, totalSize) =>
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

                        // Sorting by path length puts every directory before the entries inside it
                        // in the list, because their full names are longer.
                        workItems.Sort((x, y) => x.FullName.Length.CompareTo(y.FullName.Length));

                        long itemsSoFar = 0;
                        // Only FileInfo entries add to bytes and file count. Directories are
                        // handled as work items but never counted.
                        long totalBytes = workItems.OfType<FileInfo>().Sum(x => x.Length);

                        context.Send(_ =>
                            {
                            dialog.Mode = OperationMode.Run;
                            dialog.ShowsTimeRemaining = true;

                            dialog.TotalValue = 100;
                            dialog.TotalCount = (ulong) workItems.OfType<FileInfo>().Count();
                            dialog.TotalSize = (ulong) totalBytes;
                            }, null);

                        // totalBytes does not change after this point in this overload, so a plain
                        // read is enough. The guard avoids dividing by zero for empty files.
                        Func<long, bool> callback = completed =>
                            {
                            context.Send(_ =>
                                {
                                if (totalBytes > 0)
                                    dialog.Value = (ulong) (completed*100)/(ulong) totalBytes;

                                dialog.Size = (ulong) completed;
                                dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                    token.Cancel();
                                }, null);

                            return token.IsCancellationRequested;
                        };

                        // One progress slot per discovered entry, directories included.
                        var parallel = new ParallelState(workItems.Count, callback);

                        // Create work tasks.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop,
                                    async idx =>
                            {
                            // Workers that start after cancellation exit before touching the
                            // network.
                            token.Token.ThrowIfCancellationRequested();

                            // Get info about the source.
                            var fi = workItems[idx];

                            var relativeName = FileHelper.GetRelativePath(fi, parentDirectory);
                            var fileName = FileHelper.AdjustFileName(relativeName);
                            
                            // Directories only produce a target folder reference, with the
                            // trailing "/" trimmed, and a notification. No bytes or counts are
                            // added for them.
                            if (fi.Attributes.HasFlag(FileAttributes.Directory))
                                {
                                // Create new directory.
                                var di = FileHelper.GetTargetFolder(target, fileName.TrimEnd('/'));

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated,
                                    new FolderItem(di));

                                return;
                                }

                            // Create new file.
                            var targetFile = FileHelper.GetTargetFile(target, fileName);

                            // Append file info.
                            context.Send(_ =>
                                {
                                // The dialog shows the local full path and the target as "<target
                                // name>:<relative name>".
                                dialog.ItemPath = fi.FullName;
                                dialog.TargetPath = string.Format("{0}:{1}",
                                    target.Name,
                                    GetRelativePath(new FileItem(targetFile), target));

                                if (totalBytes > 0)
                                    dialog.Value = (ulong) (parallel.TotalBytes*100)/(ulong) totalBytes;

                                dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                    token.Cancel();
                                }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                                {
                                // If the file already exists. Ask if we should overwrite it.
                                if (!overwriteAll && await targetFile.ExistsAsync())
                                    {
                                    var skip = false;

                                    if (!skipAll)
                                        {
                                        lock (context)
                                            {
                                            context.Send(_ =>
                                                {
                                                if (token.IsCancellationRequested | overwriteAll | skipAll)
                                                    return;

                                                bool applyToAll;

                                                switch (TaskDialogHelper.RequestOverwriteItem(dialog.Handle, relativeName, out applyToAll))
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

                                    if (skip | skipAll)
                                        {
                                        Interlocked.Increment(ref itemsSoFar);

                                        // The FileInfo cast holds because directory entries
                                        // returned earlier.
                                        if (parallel.SetProgress(idx, ((FileInfo) fi).Length))
                                            token.Cancel();

                                        return;
                                        }
                                    }

                                // Uploads straight from the local path. No temporary copy is
                                // needed here.
                                await targetFile.PutAsync(fi.FullName, ((FileInfo) fi).Length, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                                // For a move, the local source is deleted only after its upload
                                // has succeeded.
                                if (behavior.HasFlag(UploadBehavior.Move))
                                    ShellFileOperationHelper.DeleteFiles(owner, new[] {fi.FullName}, true, true);

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));
                                }
                            catch (Exception exc)
                                {
                                // Error handling matches the virtual-file upload: cancellation
                                // exits, several entries ask whether to continue, and a single
                                // entry rethrows.
                                Log.Exception(exc);

                                if (ExceptionHelper.IsCanceled(exc))
                                    {
                                    token.Cancel();
                                    token.Token.ThrowIfCancellationRequested();
                                    }

                                // Prompt to confirm if there are multiple files.
                                if (workItems.Count > 1)
                                    {
                                    lock (context)
                                        {
                                        context.Send(_ =>
                                            {
                                            if (token.IsCancellationRequested)
                                                return;

                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            if (TaskDialogMessageBox.Show(
                                                dialog.Handle,
                                                string.Format(Properties.Error.Continue,
                                                    ExceptionHelper.GetExceptionMessage(exc), relativeName),
                                                Properties.Resources.CloudXplorer,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Error) != DialogResult.Yes)
                                                token.Cancel();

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

                            // Files that failed but were continued past are counted and credited
                            // here, like successful ones.
                            Interlocked.Increment(ref itemsSoFar);

                            parallel.SetProgress(idx, ((FileInfo) fi).Length);
                            }, token.Token);
                        }
                    finally
                        {
                        // Set in a finally so that the wait loop ends even when discovery or the
                        // upload throws.
                        if (@event != null)
                            @event.Set();
                        }
                    }, token.Token);

                // Polls every 250 ms and runs Application.DoEvents in between. On a WinForms
                // context, the worker's Send calls need the UI thread to process messages, or both
                // sides would wait on each other.
                if (@event != null)
                    {
                    while (WaitHandle.WaitAny(new[] {@event}, TimeSpan.FromMilliseconds(250)) ==
                           WaitHandle.WaitTimeout)
                        Application.DoEvents();

                    // In this branch the task is awaited after the wait, so an error in it reaches
                    // the catch below.
                    @event.Dispose();
                    // Cleared after disposal so that the handle is not used again.
                    @event = null;

                    await task;
                    }
                else
                    {
                    // In asynchronous mode the caller is not blocked, and the task is awaited
                    // directly.
                    await task;    
                    }
                }
            catch (Exception exc)
                {
                if (!token.IsCancellationRequested)
                    {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer,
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
        /// Streams one blob into the caller's stream. The byte count is ignored, and each progress
        /// step only asks the caller's callback whether to stop. A null callback never stops.
        /// </summary>
        public async Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<bool> callback)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (stream == null)
                throw new ArgumentNullException("stream");

            Func<long, bool> progressCallback = (_) => callback != null && callback();

            // Mount items write through a ProgressAwareStream wrapper. Plain files report progress
            // through GetAsync directly.
            if (item is IMountItem)
                {
                using (var wrapper = new ProgressAwareStream(stream, progressCallback))
                    await ((IMountItem) item).DownloadAsync(wrapper);
                }
            else
                {
                await ((FileItem) item).File.GetAsync(stream, progressCallback);
                }
            }

        /// <summary>
        /// Returns true only when discovery and every transfer finished without an escaping
        /// exception. Errors and cancellation reach the final return false.
        /// </summary>
        public async Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target,
            DownloadBehavior behavior, object state)
        {
            // Both flags are shared by every worker. Overwrite in the behavior skips all existence
            // prompts from the start.
            var skipAll = false;
            var overwriteAll = behavior.HasFlag(DownloadBehavior.Overwrite);

            // Relative target names for every item are computed against this parent of the first
            // item.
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

            // Read on the UI thread before the worker starts, so the listing calls can use the
            // dialog as their owner.
            var handleRef = dialog.HandleRef;

            var token = new CancellationTokenSource();

            try
                {
                await Task.Run(async () =>
                    {
                    // Determine how many items there are and how big they are.
                    var workItems = await DiscoverAsync(handleRef, items,
                        ListBehavior.SkipPlaceholders, token.Token,
                        (inc, incSize) => context.Send(_ =>
                            {
                            // DiscoverAsync reports once per top-level item, with that item's file
                            // count and size. These add to the dialog totals before the transfer
                            // starts.
                            dialog.TotalCount += inc;
                            dialog.TotalSize += incSize;

                            if (dialog.IsCancelled)
                                token.Cancel();
                            }, null));

                    token.Token.ThrowIfCancellationRequested();

                    // The total comes from the discovered sizes, missing sizes counting as 0.
                    // SkipPlaceholders keeps folder entries out of the expanded listings.
                    long itemsSoFar = 0, totalBytes = workItems.Sum(x=>x.Size.GetValueOrDefault());

                    context.Send(_ =>
                        {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;

                        dialog.TotalValue = 100;
                        }, null);

                   // Progress sink for ParallelState. It also marks the dialog's percent and
                   // checks the dialog's cancel button.
                   Func<long, bool> callback = completed =>
                        {
                        context.Send(_ =>
                            {
                            if (totalBytes > 0)
                                dialog.Value = (ulong) (completed*100)/(ulong) totalBytes;

                            dialog.Size = (ulong) completed;
                            dialog.Count = (ulong) Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                                token.Cancel();
                            }, null);

                        return token.IsCancellationRequested;
                        };

                    // ParallelState is sized by workItems.Count, the same range the indexes run
                    // over.
                    var parallel = new ParallelState(workItems.Count, callback);

                    // Create work tasks.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, async idx =>
                        {
                        var item = workItems[idx];

                        // Items are treated as blobs here. Their relative path under source
                        // becomes the path below the local target.
                        var relativeName = GetRelativePath((ICloudBlobItem) item, source);

                        // The local path joins target with the relative name after
                        // FileHelper.AdjustLocalFileName.
                        var targetFileName =  Path.Combine(target, FileHelper.AdjustLocalFileName(relativeName));

                        // Append file info.
                        context.Send(_ =>
                            {
                            // Mount items show their mount point's name and path. Other items show
                            // the shortened source name and relative name.
                            if (item is IMountItem)
                                {
                                dialog.ItemPath = string.Format("{0}:{1}", 
                                    ((IMountItem) item).GetMountPoint().Name,
                                    GetPath(item));
                                }
                            else
                                {
                                dialog.ItemPath = string.Format("{0}:{1}",
                                    source.Name.FormatEllipsis(10),
                                    relativeName);
                                }

                            dialog.TargetPath = targetFileName;

                            if (totalBytes > 0)
                                dialog.Value = (ulong) (parallel.TotalBytes*100)/(ulong) totalBytes;

                            if (dialog.IsCancelled)
                                token.Cancel();
                            },null);

                        token.Token.ThrowIfCancellationRequested();
                            
                        try
                            {
                            // Creates every missing directory in the relative path. It does
                            // nothing when they already exist.
                            Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                            // Prompt if file exists.
                            var destInfo = new FileInfo(targetFileName);

                            // FileInfo caches Exists from the first read, and the replace step
                            // below reuses that value.
                            if (!overwriteAll && destInfo.Exists)
                                {
                                var skip = false;

                                if (!skipAll)
                                    {
                                    lock (context)
                                        {
                                        context.Send(_ =>
                                            {
                                            // Re-checked inside the UI callback so that a worker
                                            // that waited on the lock does not ask again after an
                                            // "apply to all" answer.
                                            if (skipAll | overwriteAll || token.IsCancellationRequested)
                                                return;

                                            bool applyToAll;

                                            switch (TaskDialogHelper.RequestOverwriteFile(dialog.Handle, targetFileName, out applyToAll))
                                                {
                                                case DialogResult.Cancel:
                                                    token.Cancel();
                                                    break;
                                                case DialogResult.Ignore:
                                                    skip = true;
                                                    break;
                                                }

                                            skipAll = skip && applyToAll;
                                            // Same outcome table as the uploads: Cancel cancels,
                                            // Ignore skips, and anything else overwrites.
                                            // applyToAll extends the choice to later files.
                                            overwriteAll = skip == false && applyToAll;
                                            }, null);
                                        }

                                    token.Token.ThrowIfCancellationRequested();
                                    }

                                // A skipped file counts as finished and is credited with its full
                                // size.
                                if (skip | skipAll)
                                    {
                                    Interlocked.Increment(ref itemsSoFar);

                                    if (parallel.SetProgress(idx, item.Size.GetValueOrDefault()))
                                        token.Cancel();

                                    return;
                                    }
                                }

                            // Data goes to a "<name>.download" side file. The real file is
                            // replaced only after the whole download has completed, and the
                            // sharing flags let other processes read or delete it meanwhile.
                            using (var stream = new FileStream(targetFileName + ".download", FileMode.OpenOrCreate, FileAccess.Write,
                                    FileShare.ReadWrite | FileShare.Delete))
                                {
                                // The side file is cut to the item's length: blocks kept for a
                                // resume stay, and no bytes of a longer leftover remain past the end.
                                stream.SetLength(item is FileItem ? item.Size.GetValueOrDefault() : 0);

                                // Plain files stream through GetAsync with progress. Mount blobs
                                // go through a ProgressAwareStream wrapper that reports into the
                                // same slot.
                                if (item is FileItem)
                                    {
                                    await ((FileItem) item).File.GetAsync(stream, bytesDownloaded =>
                                            parallel.SetProgress(idx, bytesDownloaded));
                                    }
                                else if (item is MountBlobItem)
                                    {
                                    var blobItem = (MountBlobItem) item;

                                    using (var wrapper = new ProgressAwareStream(stream,
                                        bytesDownloaded => parallel.SetProgress(idx, bytesDownloaded)))
                                        await blobItem.DownloadAsync(wrapper);
                                    }
                                }
                            
                            // An existing target is deleted first because File.Move throws when
                            // the destination exists. The check uses the Exists value cached
                            // before the download.
                            if (destInfo.Exists)
                                FileHelper.Delete(targetFileName);

                            System.IO.File.Move(targetFileName + ".download", targetFileName);

                            // The local file gets the item's last modified time.
                            FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);

                            destInfo = null;
                            }
                        catch (Exception exc)
                            {
                            Log.Exception(exc);

                            if (ExceptionHelper.IsCanceled(exc))
                                {
                                token.Cancel();
                                token.Token.ThrowIfCancellationRequested();
                                }

                            // With IgnoreErrors a failed item leaves an empty file at the target
                            // name, created or truncated by File.Create. The run continues without
                            // a prompt.
                            if (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                                {
                                System.IO.File.Create(targetFileName).Close();
                                }
                            else
                                {
                                // Prompt to confirm if there are multiple files.
                                if (workItems.Count > 1)
                                    {
                                    lock (context)
                                        {
                                        context.Send(_ =>
                                            {
                                            if (token.IsCancellationRequested)
                                                return;

                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            if (TaskDialogMessageBox.Show(
                                                dialog.Handle,
                                                string.Format(Properties.Error.Continue,
                                                    ExceptionHelper.GetExceptionMessage(exc), relativeName),
                                                Properties.Resources.CloudXplorer,
                                                MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Error) != DialogResult.Yes)
                                                token.Cancel();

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
                            }

                        // Failed-but-continued items are counted and credited like completed ones,
                        // so the percent still ends at 100.
                        Interlocked.Increment(ref itemsSoFar);

                        parallel.SetProgress(idx, item.Size.GetValueOrDefault());
                        }, token.Token);
                    }, token.Token);

                // Reached only when the worker completed without throwing.
                return true;
                }
            catch (Exception exc)
                {
                if (!token.IsCancellationRequested)
                    {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(
                        dialog.Handle,
                        ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer,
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

            return false;
            }

        /// <summary>
        /// Opens nothing for an empty selection or when any item fails CanShowProperties. The form
        /// is chosen in order: first item is an account, then any mount item, then any folder, else
        /// files.
        /// </summary>
        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if (items == null || items.Length == 0)
                return;

            if (!items.All(CanShowProperties))
                return;

            var accountItem = items[0] as AccountItem;

            if (accountItem != null)
                {
                var form = new AccountDetailsForm(accountItem.StorageAccount.AccountInfo)
                    {
                    ShowInTaskbar = true
                    };

                // On OK, the edited model becomes a new StorageAccount. It replaces the old one in
                // the account manager, and views are told the old item was replaced by a new
                // AccountItem.
                form.FormClosed += (sender, e) =>
                    {
                    if (form.DialogResult == DialogResult.OK)
                        {
                        // Update the storage account object.
                        var info = form.Controller.Model.ToStorageAccountInfo();
                        // A null conversion result leaves the account unchanged.
                        if (info != null)
                            {
                            var newStorageAccount = new StorageAccount(info, StorageAccountType.AzureDataLake);

                            IoC.Resolve<IAccountManager>().Update((StorageAccount) accountItem.StorageAccount, newStorageAccount);

                            NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, accountItem,
                                new AccountItem(newStorageAccount));
                            }
                        }
                    };

                // Shown with the application's handle, not the owner that was passed in.
                FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
                }
            else if (items.Any(x => x is IMountItem))
                {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new MountItemPropertiesForm(items));
                }
            else if (items.Any(x => x is FolderItem))
                {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new FolderPropertiesForm(items));
                }
            else
                {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new FilePropertiesForm(items));
                }
            }

        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
            }

        /// <summary>
        /// Only checks the parent. Creating the folder is left to CreateNewFolderForm.
        /// </summary>
        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
                throw new ArgumentNullException("parent");

            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
            }

        /// <summary>
        /// Each check in turn can return None: no target, read-only account or mount, download-only
        /// or internal cloud payloads, or data with neither paths nor async-capable virtual files.
        /// </summary>
        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
        {
            if (data == null)
                throw new ArgumentNullException("data");

            if (target == null)
                return DragDropEffects.None;

            if (target.StorageAccount.IsReadOnly)
                return DragDropEffects.None;

            if (target is IMountPoint && ((IMountPoint) target).IsReadOnly)
                return DragDropEffects.None;

            if (target is IMountItem && ((IMountItem) target).GetMountPoint().IsReadOnly)
                return DragDropEffects.None;

            if (data.GetDataPresent(CFSTR_DOWNLOADONLY))
                return DragDropEffects.None;

            if (data.GetDataPresent(typeof (ICloudItem[])))
                return DragDropEffects.None;

            // Dropped paths are always accepted. Virtual files are accepted only when the data
            // object supports asynchronous transfer, which the virtual-file upload relies on.
            if (!data.GetDataPresent(DataFormats.FileDrop))
                {
                if (data.GetDataPresent("FileGroupDescriptorW"))
                    {
                    if (!data.IsAsync())
                        return DragDropEffects.None;
                    }
                else
                    {
                    return DragDropEffects.None;
                    }
            }

            // Bit 4 of the OLE key state is the Shift key. Example: allowed Copy|Move with Shift
            // gives Move, and without Shift gives Copy. Allowed Copy with Shift gives None.
            return (allowedEffects & ((keyState & 4) == 4 ? DragDropEffects.Move : DragDropEffects.Copy));
            }

        /// <summary>
        /// Returns null for an empty selection or one that includes an account root. The payload
        /// holds the items, a Copy preferred and drop effect as 4-byte ints, one path per item
        /// under hdropTarget, and a download-only flag of 1.
        /// </summary>
        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            if (items == null || items.Length == 0 || items.Any(x => x is AccountItem))
                return null;

            return new List<KeyValuePair<string, object>>
                {
                new KeyValuePair<string, object>(typeof (ICloudItem[]).ToString(), items),
                new KeyValuePair<string, object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                new KeyValuePair<string, object>(CFSTR_DROPEFFECT, new MemoryStream(BitConverter.GetBytes((int) DragDropEffects.Copy))),
                new KeyValuePair<string, object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray()),
                new KeyValuePair<string, object>(CFSTR_DOWNLOADONLY, new MemoryStream(BitConverter.GetBytes(1))),
                }.ToArray();
            }

        /// <summary>
        /// Dropped paths are handled first. Virtual files are handled only when no path list is
        /// present.
        /// </summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            if (dataObj == null)
                throw new ArgumentNullException("dataObj");

            if (dataObj.GetDataPresent(DataFormats.FileDrop))
                {
                // Check if file

                var items = dataObj.GetData(DataFormats.FileDrop) as string[];

                if (items != null && items.Length > 0)
                    {
                    // Starts with no flags. Asynchronous makes UploadAsync await instead of
                    // pumping messages, and Move makes it delete each local source after upload.
                    var behavior = ((UploadBehavior) 0);

                    // For asynchronous data objects the shell is told the operation has started.
                    // The finally below ends it with Copy.
                    if (dataObj.IsAsync())
                        {
                        behavior |= UploadBehavior.Asynchronous;

                        var async = dataObj.GetAsync();
                        if (async != null)
                            async.StartOperation(IntPtr.Zero);
                        }

                    if (effects.HasFlag(DragDropEffects.Move))
                        behavior |= UploadBehavior.Move;

                    try
                        {
                        // The false passed as state is not read by this overload.
                        await UploadAsync(owner, items, target, behavior, false);
                        }
                    finally
                        {
                        if (behavior.HasFlag(UploadBehavior.Asynchronous))
                            {
                            var async = dataObj.GetAsync();
                            if (async != null)
                                async.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                            }
                        }
                    }
                }
            else if (dataObj.GetDataPresent("FileGroupDescriptorW"))
                {
                // Virtual files need asynchronous transfer. Without it, nothing is uploaded.
                // Errors in this branch are logged and not shown.
                try
                    {
                    // Check if virtual file
                    var stream = dataObj.GetData("FileGroupDescriptorW") as System.IO.MemoryStream;
                    if (stream != null)
                        {
                        // All descriptors are kept, so each index matches its position in the
                        // group.
                        var items = DragDropHelper.EnumDescriptors(stream).ToArray();
                        if (items.Length > 0)
                            {
                            var async = dataObj.GetAsync();
                            if (async != null)
                                {
                                async.StartOperation(IntPtr.Zero);

                                // That overload ends the async operation in its own finally.
                                await UploadAsync(owner, dataObj, items, target);
                                }
                            }
                        }
                    }
                catch (Exception exc)
                    {
                    Log.Exception(exc);
                    }
                }
            }

        /// <summary>
        /// Always null, in line with SupportsContainers returning false.
        /// </summary>
        public ICloudItem GetContainer(ICloudItem item)
        {
            return null;
            }

        /// <summary>
        /// Always returns a folder reference, under the root for accounts or under the parent
        /// folder, never a file. Other parent types get null.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null)
                throw new ArgumentNullException("item");

            if (parent is ICloudAccountItem)
                return new FolderItem(new DataLakeStorage(parent.StorageAccount).GetFolderReference(name));
            
            if (parent is ICloudFolderItem)
                return new FolderItem(((FolderItem) parent).Folder.GetFolderReference(name));

            return null;
        }

        /// <summary>
        /// Mount items list their prefix inside the mount point, and mount points list from the
        /// top. Accounts and containers list the root, and folders list their own folder.
        /// FlattenHierarchy is passed through.
        /// </summary>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior,
            CancellationToken token)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            if (item is IMountItem)
                {
                    var mountItem = (IMountItem) item;

                    return await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, behavior, token);
                }

            if (item is MountPoint)
                return await ((MountPoint) item).ListAsync(null, behavior, token);

            var account = item.StorageAccount;

            var flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);

            IEnumerable<IDataLakeItem> items;

            if (item is ICloudAccountItem ||
                item is ICloudContainerItem)
                {
                items = await new DataLakeStorage(account).ListFilesAsync(
                    owner, null,
                    flattenHierarchy, token);
                }
            else
                {
                items = await new DataLakeStorage(account).ListFilesAsync(
                    owner, ((FolderItem) item).Folder,
                    flattenHierarchy, token);
                }

            // Folders only: folders, plus files that are mount points when MountPoints is set.
            // Files only: files. Both flags or neither: everything.
            if (behavior.HasFlag(ListBehavior.Folders))
                {
                if (behavior.HasFlag(ListBehavior.Files) == false)
                    {
                    items = items
                        .Where(x => x is Folder ||
                                    (behavior.HasFlag(ListBehavior.MountPoints) && x is File &&
                                     MountPointManager.IsMountPoint(
                                         new FileItem((File) x))));
                    }
                }
            else if (behavior.HasFlag(ListBehavior.Files))
                {
                items = items.OfType<File>().Cast<IDataLakeItem>();
                }

            // The projection is deferred. It runs when the caller enumerates the result, and again
            // on each enumeration.
            return items.Select(x =>
                    {
                    if (x is Folder)
                        return (ICloudItem) new FolderItem((Folder) x);

                    var item2 = new FileItem((File) x);

                    // Files recognised as mount points become MountPoint objects. If
                    // CreateMountPoint returns null, the file stays a FileItem.
                    if (MountPointManager.IsMountPoint(item2))
                        {
                        var mountPoint = MountPointManager.CreateMountPoint(item2);

                        if (mountPoint != null)
                            {
                            return mountPoint;
                            }
                        }
                        
                    return item2;
                    });
                }

        /// <summary>
        /// No extra columns are offered, so GetColumnValue has nothing to supply.
        /// </summary>
        public ColumnHeader[] GetCustomColumns()
        {
            return new ColumnHeader[0];
        }

        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            return null;
        }

        /// <summary>
        /// Column state is neither saved nor loaded for this account type.
        /// </summary>
        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            }

        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            }

        /// <summary>
        /// Reports every pair as equal, leaving item order to the caller.
        /// </summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            return 0;
            }
        
        /// <summary>
        /// Recursively collects local entries, each directory added before its contents. Running
        /// totals go to callback. A true result means cancel, and null then travels up. Entries
        /// that throw are logged and skipped.
        /// </summary>
        private static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            var totalCount = 0ul;
            var totalSize = 0ul;

            var workItems = new List<FileSystemInfo>();

            foreach (var item in items)
                {
                try
                    {
                    // Is this a directory?
                    var fileInfo = new FileInfo(item);
                    // A path counts as a file only when its attributes are non-zero and lack
                    // Directory. Anything else is opened as a directory.
                    if ((int) fileInfo.Attributes > 0 && !fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                        {
                        workItems.Add(fileInfo);

                        totalCount++;
                        totalSize += (ulong) fileInfo.Length;

                        continue;
                        }

                    var dirInfo = new DirectoryInfo(item);
                    workItems.Add(dirInfo);

                    // The nested callback adds the growth of the child's running totals to this
                    // level's totals, so a child that reports several times is counted once.
                    var reportedCount = 0ul;
                    var reportedSize = 0ul;
                    var childDirs = DiscoverFiles(dirInfo.GetFileSystemInfos().Select(x => x.FullName).ToArray(),
                        (count, size) =>
                            {
                            totalCount += count - reportedCount;
                            totalSize += size - reportedSize;
                            reportedCount = count;
                            reportedSize = size;

                            return callback(totalCount, totalSize);
                            });

                    // A null child result means the callback asked to cancel, so this level stops
                    // at once without finishing its own items.
                    if (childDirs != null)
                        workItems.AddRange(childDirs);
                    else
                        return null;
                    }
                catch (Exception exc)
                    {
                    Log.Exception(exc);
                    }
                }

            // Final report for this level. Cancellation here also makes the result null.
            if (callback(totalCount, totalSize))
                return null;

            return workItems;
        }

        /// <summary>
        /// Builds a flat list from the selection. Folders are always expanded, and accounts only
        /// with ExpandContainers. Mount folders list their files flat. callback gets one count and
        /// size increment per top-level item.
        /// </summary>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior,
            CancellationToken token,
            Action<ulong, ulong> callback)
        {
            var skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            var expandDrives = behavior.HasFlag(ListBehavior.ExpandContainers);

            var result = new List<ICloudItem>();

            foreach (var item in items)
                {
                ulong increment = 0, incrementSize = 0;

                if (item is AccountItem || item is FolderItem)
                    {
                    if (item is FolderItem || expandDrives)
                        {
                        IEnumerable<IDataLakeItem> files;

                        if (item is AccountItem)
                            {
                            files = await new DataLakeStorage(item.StorageAccount).ListFilesHierarchyAsync(
                                owner, token);
                            }
                        else
                            {
                            files = await((FolderItem) item).Folder.ListFilesHierarchyAsync(
                                owner, token);
                            }

                        foreach (var file in files)
                            {
                            // With SkipPlaceholders, folder entries are left out and only files
                            // remain. Either way, only files add to the count and size.
                            if (skipPlaceholder && file is Folder)
                                continue;

                            result.Add(file is Folder
                                ? (ICloudItem) new FolderItem((Folder) file)
                                : new FileItem((File) file));

                            if (file is File)
                                {
                                increment++;
                                incrementSize += (ulong) ((File) file).Properties.Length.Value;
                                }
                            }
                        }
                    else
                        {
                        // An account that is not expanded is returned as is and adds nothing to
                        // the totals.
                        result.Add(item);
                        }
                    }
                else if (item is FileItem)
                    {
                    result.Add(item);

                    increment++;
                    incrementSize += (ulong) item.Size.GetValueOrDefault();
                    }
                else if (item is MountBlobItem)
                    {
                    result.Add(item);

                    increment++;
                    incrementSize += (ulong) ((MountBlobItem) item).MountInfo.Size.GetValueOrDefault();
                    }
                else if (item is MountFolderItem)
                    {
                    var prefix = ((MountFolderItem) item).MountInfo.Prefix;

                    var files = await ((MountFolderItem) item).MountPoint.ListAsync(
                        prefix, ListBehavior.FlattenHierarchy |
                                ListBehavior.Files, token);

                    foreach (var file in files)
                        {
                        result.Add(file);

                        increment++;
                        incrementSize += (ulong) file.Size.GetValueOrDefault();
                        }
                    }

                if (callback != null)
                    callback(increment, incrementSize);

                // Cancellation is checked between top-level items. The listing calls also receive
                // the token.
                token.ThrowIfCancellationRequested();
                }

            return result;
        }

        /// <summary>
        /// Parsing URIs is not supported: path is set to null and no account is returned.
        /// </summary>
        public IStorageAccount ParseUri(string value, out string path)
        {
            path = null;

            return null;
        }

        /// <summary>
        /// The full name is just the item's Name.
        /// </summary>
        public string GetFullName(ICloudItem item)
        {
            return item.Name;
        }
    }
    }
