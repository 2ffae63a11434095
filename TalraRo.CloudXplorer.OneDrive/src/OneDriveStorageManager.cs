/*
 * Implements the storage-manager contract for OneDrive accounts. It answers the explorer's
 * capability questions, builds URIs and paths, lists and discovers items, renames items, and runs
 * the long copy, move, delete, upload and download operations. Each long operation shows an
 * OperationsProgressDialog, runs its work inside Task.Run and processes items through
 * ParallelHelper.ForEachAsync. Dialog updates and prompts go back through the
 * SynchronizationContext captured at entry, so these methods are to be started on the thread that
 * owns the dialog. A CancellationTokenSource links the dialog's cancel button, the user's answers
 * and the worker loops; conflict answers set shared skip, overwrite or resume flags that later
 * items read. Drag and drop runs through GetDragDropEffects, Drag and DropAsync, which hand the
 * dropped data to CopyMoveAsync or one of the UploadAsync overloads.
 */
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
using TalraRo.CloudXplorer.OneDrive.Helpers;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.OneDrive.Mount;
using TalraRo.CloudXplorer.OneDrive.Properties;
using TalraRo.CloudXplorer.OneDrive.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using File = TalraRo.CloudXplorer.OneDrive.Infrastructure.File;
using IDataObject = System.Windows.Forms.IDataObject;
using IDataObject_COM = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// MEF exports this class as an IStorageManager with AccountType metadata set to OneDrive.
    /// CreationPolicy.NonShared makes the container build a new instance for each import instead of
    /// sharing one.
    /// </summary>
    [Export(typeof(IStorageManager)), PartCreationPolicy(CreationPolicy.NonShared), ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class OneDriveStorageManager : IStorageManager
    {
        /// <summary>
        /// Shell clipboard format name. Drag stores a 4-byte Copy effect under it, so a shell drop
        /// target starts from a copy rather than a move.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        /// <summary>
        /// Drag writes a Copy effect under this name next to the preferred drop effect.
        /// </summary>
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        /// <summary>
        /// Drag adds this format when any dragged item is a mount item. GetDragDropEffects returns
        /// None for any data that carries it, so those items can leave the application but cannot
        /// be dropped onto a OneDrive target.
        /// </summary>
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        #region IStorageManager Members

        /// <summary>
        /// Copying reads the source and does not change it, so the read-only flag of the account is
        /// not consulted here.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            if (item is FolderItem)
            {
                var folder = (FolderItem)item;

                // Folders flagged as remote cannot be copied, so copy commands are offered only
                // for folders stored in this drive.
                return !folder.Folder.Properties.IsRemote;
            }

            // Files can be copied. Account roots, mount items and a null item all return false
            // here.
            return item is FileItem;
        }

        public bool CanMove(ICloudItem item)
        {
            // A null item passes this guard and then fails every type test below, so the method
            // returns false for it.
            if (item != null && item.StorageAccount.IsReadOnly) return false;

            if (item is FolderItem)
            {
                var folder = (FolderItem)item;

                // Same remote-folder rule as CanCopy; a move also needs a writable account, which
                // the guard above checks.
                return !folder.Folder.Properties.IsRemote;
            }

            return item is FileItem;
        }

        /// <summary>
        /// The item is dereferenced at once, so a null item throws NullReferenceException. A
        /// read-only account blocks deletion before any type test.
        /// </summary>
        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly) return false;

            if (item is IMountItem)
            {
                // Items inside a mounted file can be deleted only when their mount point is not
                // read-only.
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }
            else if (item is AccountItem)
            {
                return false;
            }

            // Account roots were handled above, so every other item, including plain files and
            // folders, is deletable here.
            return !(item is AccountItem);
        }

        /// <summary>
        /// Uses the same rules as CanDelete: the account must be writable, mount items follow their
        /// mount point, and account roots return false.
        /// </summary>
        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly) return false;

            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return !(item is AccountItem);
        }

        /// <summary>
        /// Returns false only for an item that is both a mount item and a container item. Anything
        /// else, including a null item, returns true.
        /// </summary>
        public bool CanShowProperties(ICloudItem item)
        {
            return (!(item is IMountItem) || !(item is ICloudContainerItem));
        }

        /// <summary>
        /// Always false: GetSignature yields no signed address for OneDrive items.
        /// GetDragDropEffects asks the source account's manager this question before it accepts a
        /// drop from another account type.
        /// </summary>
        public bool SupportsSignatures()
        {
            return false;
        }

        /// <summary>
        /// OneDrive has no container level between the account root and its folders, so container
        /// commands stay disabled.
        /// </summary>
        public bool SupportsContainers()
        {
            return false;
        }

        /// <summary>
        /// A null target skips the read-only guard and fails both mount tests, so it returns true.
        /// </summary>
        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly) return false;

            // The mount point test comes before the mount item test, so a mount point is judged by
            // its own read-only flag instead of its parent's.
            if (item is IMountPoint) return !((IMountPoint)item).IsReadOnly;

            return !(item is IMountItem) || !((IMountItem)item).GetMountPoint().IsReadOnly;
        }

        /// <summary>
        /// Unlike CanCopy, this accepts mount items as long as they are not containers. A null item
        /// fails every type test and returns false.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem) return !(item is ICloudContainerItem);

            if (item is FolderItem)
            {
                var folder = (FolderItem)item;

                return !folder.Folder.Properties.IsRemote;
            }

            return item is FileItem;
        }

        public bool SupportsCut(ICloudItem item)
        {
            // Cutting prepares a move, so it follows the CanMove rules and also lets mount items
            // through when their mount point is writable.
            if (item != null && item.StorageAccount.IsReadOnly) return false;

            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            if (item is FolderItem)
            {
                var folder = (FolderItem)item;

                return !folder.Folder.Properties.IsRemote;
            }

            return item is FileItem;
        }

        /// <summary>
        /// Always false, matching the empty CreateNewContainer.
        /// </summary>
        public bool CanCreateNewContainer(ICloudItem item)
        {
            return false;
        }

        /// <summary>
        /// Folders can be created only directly under the account root or under an existing folder,
        /// and never in a read-only account.
        /// </summary>
        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly) return false;

            return (item is AccountItem || item is FolderItem);
        }

        /// <summary>
        /// Returns null whatever the item or expiration; SupportsSignatures reports false to match.
        /// </summary>
        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            return null;
        }

        /// <summary>
        /// Builds a display URI per item kind. The account gives its base URI, folders and files
        /// give their stored URI with escapes decoded (for example %20 becomes a space), and mount
        /// items are built from their mount point.
        /// </summary>
        public string GetUri(ICloudItem item)
        {
            if (item == null) throw new ArgumentNullException("item");

            if (item is AccountItem)
            {
                var account = (AccountItem)item;

                return account.StorageAccount.AccountInfo.BaseUri.ToString();
            }

            if (item is FolderItem)
            {
                var folder = (FolderItem)item;

                // Uri.UnescapeDataString decodes percent-escapes, so the returned string may not
                // be a valid escaped URI any more.
                return Uri.UnescapeDataString(folder.Folder.Uri);
            }

            if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;

                // Recurses on the mount point and appends the mount path without its trailing
                // slash. Example: mount point URI U and path "docs/" give "U/docs".
                return string.Format("{0}/{1}", GetUri(mountItem.GetMountPoint()), Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
            }

            // Anything that is not an account, folder or mount item is treated as a FileItem.
            var fileItem = (FileItem)item;

            return Uri.UnescapeDataString(fileItem.File.Uri);
        }

        /// <summary>
        /// Relative path of a blob against a parent. When no parent is given, a FileItem is
        /// measured against its own parent, and a mount blob returns just its mount entry name.
        /// </summary>
        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            if (item is FileItem)
            {
                var fileItem = (FileItem)item;

                return fileItem.GetRelativePath(parent ?? item.GetParent());
            }

            // Non-FileItem blobs are cast to MountBlobItem, so callers pass only these two kinds.
            var mountBlobItem = (MountBlobItem)item;

            if (parent == null) return mountBlobItem.MountInfo.Name;

            return mountBlobItem.GetRelativePath(parent);
        }

        /// <summary>
        /// Returns null for anything that is not a FolderItem. CopyMoveAsync shows such a null as
        /// "." in the dialog.
        /// </summary>
        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            if (item is FolderItem)
            {
                var folderItem = (FolderItem)item;

                // With a null parent the folder is measured against its own parent, which yields
                // just its own name segment.
                return folderItem.GetRelativePath(parent ?? item.GetParent());
            }

            return null;
        }

        /// <summary>
        /// Items from other account types are handed to the manager registered for that type, so
        /// callers can pass any item here.
        /// </summary>
        public string GetPath(ICloudItem item)
        {
            if (item == null) throw new ArgumentNullException("item");

            if (item.StorageAccount.Type != StorageAccountType.OneDrive)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);
            }

            if (item is AccountItem)
            {
                // The account root shows as the localized Root resource instead of an empty path.
                return Resources.Root;
            }

            if (item is FolderItem)
            {
                var folderItem = (FolderItem)item;

                // Folder paths come from the folder's name property with trailing slashes removed;
                // for example "Photos/" becomes "Photos".
                return folderItem.Folder.Properties.Name.TrimEnd('/');
            }

            if (item is IMountItem)
            {
                var mountInfo = (IMountItem)item;

                return mountInfo.MountInfo.Path.TrimEnd('/');
            }

            var file = (FileItem)item;

            // Files report File.Path, while GetAbsolutePath reports the file's name property; this
            // is the only difference between the two methods.
            return file.File.Path;
        }

        /// <summary>
        /// Same dispatch and rules as GetPath, except for files. The progress dialogs use this
        /// method to label source and target locations.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null) throw new ArgumentNullException("item");

            if (item.StorageAccount.Type != StorageAccountType.OneDrive)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetAbsolutePath(item);
            }

            if (item is AccountItem)
            {
                return Resources.Root;
            }

            if (item is FolderItem)
            {
                var folderItem = (FolderItem)item;

                return folderItem.Folder.Properties.Name.TrimEnd('/');
            }

            if (item is IMountItem)
            {
                var mountInfo = (IMountItem)item;

                return mountInfo.MountInfo.Path.TrimEnd('/');
            }

            var file = (FileItem)item;

            // Files return their name property instead of File.Path.
            return file.File.Properties.Name;
        }

        /// <summary>
        /// Public entry for copy; DropAsync calls CopyMoveAsync directly so it can choose between
        /// copy and move.
        /// </summary>
        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return CopyMoveAsync(owner, items, target, StorageOperationType.Copy);
        }

        /// <summary>
        /// Copies or moves cloud items to a target, either within the same account or from another
        /// account. Within one account it calls server-side copy or move. Across accounts it first
        /// expands the selection, creates the folder tree and then uploads each blob from a source
        /// signature. Conflicts (HTTP 409) are resolved by prompts whose "apply to all" answers are
        /// shared by the parallel workers.
        /// </summary>
        private async Task CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, StorageOperationType operationType)
        {
            // The first item's parent stands for the source of the whole selection. Every relative
            // name and the dialog's source label are computed against it, so items[0] must exist.
            var source = items[0].GetParent();
            // Items from a different account, even one of the same type, take the cross-account
            // path: discovery, folder pre-creation and upload by signature.
            var crossAccount = !target.StorageAccount.Equals(items[0].StorageAccount);

            // Both labels are built by the manager of each side's own account type, so a source
            // from another account type is formatted by its own rules.
            var dialog = new OperationsProgressDialog
            {
                Mode = OperationMode.Preflight,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))
            };

            // Only Copy and Move are handled; any other value leaves Action at its default.
            switch (operationType)
            {
                case StorageOperationType.Copy:
                    dialog.Action = OperationAction.Copying;
                    break;
                case StorageOperationType.Move:
                    dialog.Action = OperationAction.Moving;
                    break;
            }

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));
            // The dialog's handle is kept so that discovery on the worker thread can use the
            // dialog as the owner window.
            var handleRef = dialog.HandleRef;

            // One token source serves the whole run. The dialog's cancel state, a Cancel answer in
            // a prompt and a refused "continue?" prompt all cancel it, and every worker stops at
            // its next ThrowIfCancellationRequested.
            var token = new CancellationTokenSource();
            // Captured before Task.Run, because code on thread-pool threads normally sees no
            // SynchronizationContext, and every dialog change below must be sent back to this one.
            var context = SynchronizationContext.Current;

            try
            {
                await Task.Run(async () =>
                {
                    var workItems = new List<ICloudItem>(items);

                    if (crossAccount)
                    {
                        var storageManager = IoC.Resolve<IStorageManager>(source.StorageAccount.Type);

                        // The source account's own manager flattens the selection, and
                        // ListBehavior.None keeps folders and placeholders in the result. Each
                        // callback adds one input item's totals; a folder holding three files of
                        // 100 bytes raises TotalCount by 3 and TotalSize by 300.
                        workItems = await storageManager.DiscoverAsync(handleRef, items, ListBehavior.None, token.Token, (inc, incSize) => context.Send(_ =>
                        {
                            dialog.TotalCount += inc;
                            dialog.TotalSize += incSize;

                            if (dialog.IsCancelled) token.Cancel();
                        }, null));
                    }

                    // Discovery can end early on cancellation; this check stops the run before the
                    // dialog switches to Run mode.
                    token.Token.ThrowIfCancellationRequested();
                    context.Send(_ =>
                    {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;

                        // For same-account runs the items are not expanded, so the totals count
                        // the selected items themselves. Folder sizes and file lengths are summed,
                        // and a missing size counts as 0.
                        if (!crossAccount)
                        {
                            dialog.TotalCount = (ulong)workItems.Count;
                            dialog.TotalSize = (ulong)workItems.Sum(x => x is FolderItem ? ((FolderItem)x).Folder.Properties.Size ?? 0 : ((FileItem)x).File.Properties.Length ?? 0);
                        }
                    }, null);

                    int itemsSoFar = 0;
                    long sizeSoFar = 0;

                    // These flags are shared by all parallel workers. They are written only inside
                    // context.Send while a worker holds the lock on context, so one prompt answer
                    // can change the behaviour of later items.
                    var overwriteAll = false;
                    var skipAll = false;

                    if (crossAccount)
                    {
                        // The dictionary is used as a set of folders to create. It collects every
                        // discovered folder and every ancestor folder below source, so a folder
                        // appears once however many files sit under it.
                        var folders = new Dictionary<ICloudFolderItem, object>();

                        foreach (var workItem in workItems)
                        {
                            if (workItem is ICloudFolderItem && !source.Equals(workItem)) folders[(ICloudFolderItem)workItem] = null;

                            // Walks up from each item and stops at the source or at the first
                            // parent that is not a folder, so the source folder itself is never
                            // recreated at the target.
                            for (var parent = workItem.GetParent(); parent is ICloudFolderItem && !source.Equals(parent); parent = parent.GetParent())
                            {
                                folders[(ICloudFolderItem)parent] = null;
                            }
                        }

                        // Sorting by prefix length puts parents before children, for example "a/"
                        // (2 characters) before "a/b/" (4), so each folder's parent is created
                        // before the folder itself.
                        var folderList = folders.Keys.OrderBy(x => x.Prefix.Length).ToList();

                        foreach (var folder in folderList)
                        {
                            var relativeName = IoC.Resolve<IStorageManager>(folder.StorageAccount.Type).GetRelativePath(folder, source);

                            context.Send(_ =>
                            {
                                dialog.ItemPath = string.Format("{0}:{1}", source is ICloudContainerItem ? Resources.Root : source.Name.FormatEllipsis(), relativeName ?? ".");

                                if (dialog.IsCancelled) token.Cancel();
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                // Each folder is created sequentially under the target at the same
                                // relative path. A OneDriveStorageException is only logged, so one
                                // folder that fails does not stop the remaining folders or the
                                // file transfers.
                                var targetFolder = target.GetTargetFolder(relativeName);

                                var uri = await targetFolder.CreateAsync(false);

                                if (uri != null) NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(uri));
                            }
                            catch (OneDriveStorageException ex)
                            {
                                Log.Exception(ex);
                            }
                        }
                    }

                    // Across accounts only blobs are transferred because the folders were created
                    // above. Within one account the selected folders and files are passed as they
                    // are, and folders are copied or moved whole on the server.
                    await ParallelHelper.ForEachAsync(
                        crossAccount ? workItems.OfType<ICloudBlobItem>() : workItems.AsEnumerable(),
                        TaskHelper.Dop, 
                        async item =>
                        {
                            // Placeholders carry no content. A copy skips them, and a move only
                            // deletes them from the source through the source's manager. The
                            // return leaves both progress counters unchanged.
                            if (item is ICloudBlobItem && ((ICloudBlobItem)item).IsPlaceholder)
                            {
                                if (operationType != StorageOperationType.Copy)
                                {
                                    try
                                    {
                                        await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SilentDeleteAsync(new ICloudItem[] { item }, true);

                                        NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, item.GetParent());
                                    }
                                    catch (Exception ex)
                                    {
                                        Log.Exception(ex);
                                    }
                                }

                                return;
                            }

                            // Folders keep just their own name; blobs keep their path relative to
                            // source, so files found inside a folder land in the matching
                            // subfolder created earlier.
                            var relativeName = item is ICloudFolderItem ? item.Name : IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetRelativePath((ICloudBlobItem)item, source);

                            // Copying into the folder the items came from would collide with the
                            // originals, so the name gets a localized suffix. "report.txt" becomes
                            // "report - " + Resources.Copy + ".txt".
                            if (operationType == StorageOperationType.Copy && source.Equals(target))
                            {
                                relativeName = string.Format("{0} - {1}{2}", Path.GetFileNameWithoutExtension(relativeName), Resources.Copy, Path.GetExtension(relativeName));
                            }

                            context.Send(_ =>
                            {
                                dialog.ItemPath = string.Format("{0}:{1}", source is ICloudContainerItem ? Resources.Root : source.Name.FormatEllipsis(), relativeName);
                                // CompareExchange(ref x, 0, 0) replaces 0 with 0 and returns the
                                // current value, so it serves as an atomic read of a counter that
                                // other workers increment.
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                // Percentage by count with integer division: 3 of 8 items gives
                                // 300 / 8 = 37.
                                dialog.Value = dialog.Count * 100 / (ulong)workItems.Count;
                                dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0, 0);

                                if (dialog.IsCancelled) token.Cancel();
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                // The first attempt fails on an existing target unless an earlier
                                // answer set overwriteAll. After a conflict is resolved as
                                // overwrite, the flag turns false and the loop retries.
                                bool failIfExists = !overwriteAll;

                                // Retry loop: break after success, continue after a conflict
                                // resolved as overwrite, return when skipped, and throw for any
                                // other failure.
                                while (true)
                                {
                                    try
                                    {
                                        if (item is ICloudFolderItem)
                                        {
                                            var folder = ((FolderItem)item).Folder;
                                            var targetFolder = target.GetTargetFolder(relativeName);

                                            if (operationType == StorageOperationType.Copy)
                                            {
                                                string uri = null;
                                                // A server-side copy may run as a background job. A
                                                // non-empty job URI means its status must be polled
                                                // until it completes, fails or disappears.
                                                var jobUri = await targetFolder.CopyFromAsync(folder, failIfExists);

                                                if (!string.IsNullOrEmpty(jobUri))
                                                {
                                                    // Each poll first checks the dialog's cancel state
                                                    // so that a long server job can still be cancelled.
                                                    while (true)
                                                    {
                                                        context.Send(_ =>
                                                        {
                                                            if (dialog.IsCancelled) token.Cancel();
                                                        }, null);

                                                        token.Token.ThrowIfCancellationRequested();

                                                        var status = await new OneDriveStorage(targetFolder.Account).GetOperationStatus(jobUri);

                                                        // A null status ends polling with uri still null;
                                                        // the result is then handed to
                                                        // CompleteOperationAsync as it is.
                                                        if (status == null) break;
                                                        if (status.Status == AsyncOperationStatus.Completed)
                                                        {
                                                            uri = status.Location;

                                                            break;
                                                        }
                                                        // A failed job becomes an ApplicationException with
                                                        // the server's message, or the CannotCopyItem text
                                                        // when none is given. The outer per-item catch then
                                                        // reports it.
                                                        if (status.Status == AsyncOperationStatus.Failed) throw new ApplicationException(status.ErrorMessage ?? string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.CannotCopyItem, item.Name));

                                                        // The poll interval grows with size: up to 1 MiB
                                                        // (1,048,576 bytes) waits 1 s, up to 1 GiB waits 2
                                                        // s, larger items wait 10 s. A missing size counts
                                                        // as 0. Example: a 5,000,000-byte folder polls every
                                                        // 2 s.
                                                        await Task.Delay(TimeSpan.FromSeconds((item.Size ?? 0) <= (1024 * 1024) ? 1 : ((item.Size ?? 0) <= (1024 * 1024 * 1024) ? 2 : 10)));
                                                    }
                                                }

                                                // Any exception from finishing the operation is
                                                // swallowed, so the item is still counted as done
                                                // below.
                                                try
                                                {
                                                    var uriFolder = await targetFolder.CompleteOperationAsync(uri);

                                                    if (uriFolder != null) NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(uriFolder));
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            else
                                            {
                                                // A same-account move is a single server call. A
                                                // non-null result is reported as a delete of the old
                                                // item plus a create of the new one, so views update
                                                // both places.
                                                var moveTargetFolder = await targetFolder.MoveFromAsync(folder, failIfExists);

                                                if (moveTargetFolder != null)
                                                {
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(moveTargetFolder));
                                                }
                                            }
                                        }
                                        else
                                        {
                                            var targetFile = target.GetTargetFile(relativeName);

                                            // Files from another account are uploaded from a
                                            // one-day source signature obtained from the source
                                            // account's manager. Same-account copies use
                                            // server-side copy; same-account moves take the else
                                            // branch.
                                            if (crossAccount || operationType == StorageOperationType.Copy)
                                            {
                                                string uri = null;
                                                var jobUri = crossAccount ? await targetFile.UploadFromAsync(IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetSignature(item, DateTime.UtcNow.AddDays(1), null), failIfExists) : await targetFile.CopyFromAsync(((FileItem)item).File, failIfExists);

                                                if (!string.IsNullOrEmpty(jobUri))
                                                {
                                                    while (true)
                                                    {
                                                        context.Send(_ =>
                                                        {
                                                            if (dialog.IsCancelled) token.Cancel();
                                                        }, null);

                                                        token.Token.ThrowIfCancellationRequested();

                                                        var status = await new OneDriveStorage(targetFile.Account).GetOperationStatus(jobUri);

                                                        if (status == null) break;
                                                        if (status.Status == AsyncOperationStatus.Completed)
                                                        {
                                                            uri = status.Location;

                                                            break;
                                                        }
                                                        if (status.Status == AsyncOperationStatus.Failed) throw new ApplicationException(status.ErrorMessage ?? string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.CannotCopyItem, item.Name));

                                                        await Task.Delay(TimeSpan.FromSeconds((item.Size ?? 0) <= (1024 * 1024) ? 1 : ((item.Size ?? 0) <= (1024 * 1024 * 1024) ? 2 : 10)));
                                                    }
                                                }

                                                try
                                                {
                                                    var uriFile = await targetFile.CompleteOperationAsync(uri);

                                                    if (uriFile != null)
                                                    {
                                                        // After a cross-account move has completed at the
                                                        // target, the source file is deleted through its own
                                                        // manager. A failed delete is only logged and leaves
                                                        // the copy in place.
                                                        if (crossAccount && operationType != StorageOperationType.Copy)
                                                        {
                                                            try
                                                            {
                                                                await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SilentDeleteAsync(new ICloudItem[] { item }, true);
                                                            }
                                                            catch (Exception ex)
                                                            {
                                                                Log.Exception(ex);
                                                            }
                                                        }

                                                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(uriFile));
                                                    }
                                                }
                                                catch (Exception)
                                                {
                                                }
                                            }
                                            else
                                            {
                                                // A same-account file move is a single server call,
                                                // reported as delete plus create like the folder
                                                // move.
                                                var moveTargetFile = await targetFile.MoveFromAsync(((FileItem)item).File, failIfExists);

                                                if (moveTargetFile != null)
                                                {
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(moveTargetFile));
                                                }
                                            }
                                        }

                                        // Leaves the retry loop after a successful transfer.
                                        break;
                                    }
                                    catch (OneDriveStorageException ex)
                                    {
                                        Log.Exception(ex);

                                        // Only conflicts are resolved here; any other storage
                                        // error is rethrown and handled by the per-item catch.
                                        if (ex.HttpErrorCode == 409 /* HttpStatusCode.Conflict */)
                                        {
                                            // An earlier "skip all" answer counts this item as
                                            // done and moves on without prompting.
                                            if (skipAll)
                                            {
                                                Interlocked.Increment(ref itemsSoFar);
                                                Interlocked.Add(ref sizeSoFar, item.Size ?? 0);

                                                return;
                                            }

                                            if (!overwriteAll)
                                            {
                                                bool skip = false;

                                                // The lock makes workers that hit conflicts at the
                                                // same moment prompt one at a time. A waiting worker
                                                // re-checks the shared flags inside Send and returns
                                                // without showing a prompt when another answer
                                                // already cancelled the run or set overwriteAll or
                                                // skipAll.
                                                lock (context)
                                                {
                                                    context.Send(_ =>
                                                        {
                                                            if (token.IsCancellationRequested || overwriteAll || skipAll) return;

                                                            bool chkSkipAll;
                                                            // Cancel cancels the run, Ignore skips the item, and
                                                            // any other result means overwrite. chkSkipAll
                                                            // reports whether the user asked to apply the choice
                                                            // to the remaining conflicts.
                                                            var result = TaskDialogHelper.RequestOverwriteItem(dialog.Handle, relativeName, false, out chkSkipAll);

                                                            switch (result)
                                                            {
                                                                case DialogResult.Cancel:
                                                                    token.Cancel();
                                                                    break;
                                                                case DialogResult.Ignore:
                                                                    skip = true;
                                                                    break;
                                                            }

                                                            // Example: Ignore with the box checked sets skipAll
                                                            // and clears overwriteAll; any overwrite answer with
                                                            // the box checked sets overwriteAll. Without the box
                                                            // both flags become false.
                                                            skipAll = skip && chkSkipAll;
                                                            overwriteAll = !skip && chkSkipAll;
                                                        }, null);

                                                    // Throws while still inside the lock when the user
                                                    // chose Cancel. The lock statement releases the
                                                    // monitor as the exception leaves.
                                                    token.Token.ThrowIfCancellationRequested();
                                                }

                                                // A worker that returned early above reads skipAll
                                                // here, so another user's "skip all" answer still
                                                // skips this item.
                                                if (skip || skipAll)
                                                {
                                                    Interlocked.Increment(ref itemsSoFar);
                                                    Interlocked.Add(ref sizeSoFar, item.Size ?? 0);

                                                    return;
                                                }
                                            }

                                            // Overwrite: retry the same item without failing on
                                            // the existing target.
                                            failIfExists = false;

                                            continue;
                                        }

                                        throw;
                                    }
                                }

                                // Counts the item after success and pushes the new totals to the
                                // dialog.
                                Interlocked.Increment(ref itemsSoFar);
                                Interlocked.Add(ref sizeSoFar, item.Size ?? 0);

                                context.Send(_ =>
                                {
                                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                    dialog.Value = dialog.Count * 100 / (ulong)workItems.Count;
                                    dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0, 0);

                                    if (dialog.IsCancelled) token.Cancel();
                                }, null);
                            }
                            catch (Exception exc)
                            {
                                // Cancellation exceptions end this item quietly. Other errors ask
                                // the user whether to go on when several items are being
                                // processed, or show the error once for a single item.
                                Log.Exception(exc);

                                if (ExceptionHelper.IsCanceled(exc)) return;

                                lock (context)
                                {
                                    // The lock keeps error prompts from different workers from
                                    // appearing together.
                                    if (workItems.Count > 1)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested) return;

                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            // Yes continues with the remaining items; any other
                                            // answer cancels the run, and the throw below ends
                                            // this worker.
                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.Continue, exc.GetExceptionMessage(), IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item)), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                            {
                                                token.Cancel();
                                            }

                                            dialog.ResumeTimer();
                                            dialog.Mode = OperationMode.Run;
                                        }, null);

                                        token.Token.ThrowIfCancellationRequested();
                                    }
                                    else
                                    {
                                        context.Send(_ =>
                                        {
                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            // With a single item there is nothing left to
                                            // continue, so only an OK message is shown.
                                            TaskDialogMessageBox.Show(dialog.Handle, exc.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);

                                            dialog.ResumeTimer();
                                            dialog.Mode = OperationMode.Run;
                                        }, null);
                                    }
                                }

                                // Failed items are still counted, so the count and percentage can
                                // reach the full total.
                                Interlocked.Increment(ref itemsSoFar);
                                Interlocked.Add(ref sizeSoFar, item.Size ?? 0);
                            }
                        }, token.Token);
                }, token.Token);
            }
            catch (Exception ex)
            {
                // A cancelled run closes silently; any other escaped error is shown before the
                // dialog closes.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs on every path: releases the token source and closes and disposes the
                // progress dialog.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Deletes items without a dialog or prompts, in parallel. Items that fail CanDelete are
        /// passed over, delete errors are only logged, and CancellationToken.None means the loop
        /// cannot be cancelled.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items == null) return;

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, async idx =>
            {
                var item = items[idx];

                if (CanDelete(item))
                {
                    // Items that pass CanDelete are cast to FileItem here.
                    var file = ((FileItem)item).File;

                    try
                    {
                        await file.DeleteAsync();

                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                    }
                }
            }, CancellationToken.None);
        }

        /// <summary>
        /// Deletes items after a confirmation prompt, showing progress. A single failure stops the
        /// run with an error, while several items give the user a choice to continue. items must be
        /// non-empty because items[0] chooses the message and the source.
        /// </summary>
        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            // Chooses the confirmation text: more than one item uses the count, such as 4 in
            // DeleteMultipleItems; a single folder uses DeleteFolder with its name; a single file
            // uses DeleteFile.
            var query = items.Length > 1 ? string.Format(Resources.DeleteMultipleItems, items.Length) : (items[0] is FolderItem ? string.Format(Resources.DeleteFolder, items[0].Name) : string.Format(Resources.DeleteFile, items[0].Name));
            var source = items[0].GetParent();
            var context = SynchronizationContext.Current;

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Deleting,
                Mode = OperationMode.Preflight,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, source is AccountItem ? Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                // The confirmation is asked from inside the worker through Send, so the dialog is
                // already visible. Answering anything but Yes cancels the token, and the outer
                // catch then closes the dialog without an error message.
                await Task.Run(async () =>
                {
                    context.Send(_ =>
                    {
                        if (TaskDialogMessageBox.Show(dialog.Handle, query, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            token.Cancel();
                        }
                    }, null);

                    token.Token.ThrowIfCancellationRequested();

                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, async idx =>
                    {
                        var item = items[idx];
                        // Folders and files pick the matching GetRelativePath overload against the
                        // shared source; any other item type is cast to FileItem.
                        var relativeName = item is FolderItem ? GetRelativePath((FolderItem)item, source) : GetRelativePath((FileItem)item, source);

                        context.Send(_ =>
                        {
                            dialog.ItemPath = string.Format("{0}:{1}", source is AccountItem ? Resources.Root : source.Name.FormatEllipsis(), relativeName);
                            // Progress is advanced before the delete starts. Example: with 4
                            // items, the third to start sets Count 3 and Value 300 / 4 = 75.
                            dialog.Size += (ulong)item.Size.GetValueOrDefault();
                            dialog.Count++;
                            dialog.Value = dialog.Count * 100 / (ulong)items.Length;

                            if (dialog.IsCancelled) token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        try
                        {
                            if (item is FolderItem)
                            {
                                await ((FolderItem)item).Folder.DeleteAsync();
                            }
                            else
                            {
                                await ((FileItem)item).File.DeleteAsync();
                            }

                            // Both kinds of item are reported with ItemDeleted.
                            NotificationManager.ChangeNotify(item is FileItem ? NotificationEvent.ItemDeleted : NotificationEvent.ItemDeleted, item);
                        }
                        catch (Exception ex)
                        {
                            Log.Exception(ex);

                            // With several items the user may continue past a failure; with one
                            // item the exception is rethrown to the outer catch, which shows it.
                            if (items.Length > 1)
                            {
                                context.Send(_ =>
                                {
                                    if (token.IsCancellationRequested) return;

                                    dialog.Mode = OperationMode.ErrorsHalted;
                                    dialog.SuspendTimer();

                                    if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.Continue, ex.GetExceptionMessage(), GetPath(item)), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                    {
                                        token.Cancel();
                                    }

                                    dialog.ResumeTimer();
                                    // After the prompt the dialog goes back to Preflight mode, the
                                    // mode it was opened with.
                                    dialog.Mode = OperationMode.Preflight;
                                }, null);

                                token.Token.ThrowIfCancellationRequested();
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }, token.Token);

                    // Runs only when the loop finishes without throwing. It removes the source's
                    // cached listing so the next listing is not served from that entry.
                    Cache.Remove(CacheHelper.GetCacheKey(source));
                }, token.Token);
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// Renames an account, folder or file. An account rename changes only the stored display
        /// name and saves the accounts. Folder and file renames call the service on the thread pool
        /// and show any error in a message box instead of throwing.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (string.IsNullOrEmpty(newName)) throw new ArgumentNullException("newName");

            if (item is AccountItem)
            {
                var account = (AccountItem)item;

                // The new display name is set on the live account info before it is saved, so
                // views that share this object see it at once.
                account.StorageAccount.AccountInfo.DisplayName = newName;

                await Task.Run(() =>
                {
                    // Saving runs on the thread pool so the calling UI thread is not blocked.
                    IoC.Resolve<IAccountManager>().Save();
                });

                return true;
            }

            if (item is FolderItem)
            {
                var folder = ((FolderItem)item).Folder;

                try
                {
                    var uri = await Task.Run(async () =>
                    {
                        var returnValue = await folder.RenameAsync(newName);

                        return returnValue;
                    });

                    // The service returns the renamed item's URI. It is reported as a delete plus
                    // a create because a new FolderItem is built from that URI.
                    if (uri != null)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(uri));
                    }
                }
                catch (Exception ex)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (item is FileItem)
            {
                var file = ((FileItem)item).File;

                try
                {
                    var uri = await Task.Run(async () =>
                    {
                        var returnValue = await file.RenameAsync(newName);

                        return returnValue;
                    });

                    if (uri != null)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(uri));
                    }
                }
                catch (Exception ex)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads one local file into targetBlob's parent through the path-based UploadAsync. The
        /// uploaded name comes from the local path, because that overload measures names against
        /// the local file's own directory.
        /// </summary>
        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob, UploadBehavior behavior, object state)
        {
            if (string.IsNullOrEmpty(item)) throw new ArgumentNullException("item");
            if (targetBlob == null) throw new ArgumentNullException("targetBlob");

            return UploadAsync(owner, new[] { item }, targetBlob.GetParent(), behavior, targetBlob);
        }

        /// <summary>
        /// Uploads virtual files dropped from a data object in FileGroupDescriptorW and
        /// FileContents form. Each file is copied into a temporary file and uploaded from there;
        /// directory entries become folders at the target. The finally block ends the shell's
        /// asynchronous operation, which DropAsync started before calling here.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, IDataObject dataObj, FileDescriptor[] items, ICloudItem target)
        {
            // Always false here, so every first upload attempt depends only on the user's answers.
            var forceOverwrite = false;
            var comDataObj = (IDataObject_COM)dataObj;
            var context = SynchronizationContext.Current;
            var source = DragDropHelper.GetOperationSource(comDataObj);

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Moving,
                Mode = OperationMode.Preflight,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                Source = source
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                {
                    var skipAll = false;
                    var resumeAll = false;
                    var overwriteAll = forceOverwrite;
                    long itemsSoFar = 0;
                    // Directory entries have no content, so they are left out of the byte total
                    // and, below, of TotalCount.
                    var totalBytes = items.Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory)).Sum(x => x.Size);

                    context.Send(_ =>
                    {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;

                        dialog.TotalCount = (ulong)items.Count(x => !x.FileAttributes.HasFlag(FileAttributes.Directory));
                        dialog.TotalSize = (ulong)totalBytes;
                    }, null);

                    token.Token.ThrowIfCancellationRequested();

                    // Order entries ... Fastest to Slowest

                    var allDescriptors = DragDropHelper.EnumDescriptors(dataObj.GetData("FileGroupDescriptorW") as MemoryStream).ToArray();
                    // Sorting by name length puts a folder's entry, such as "A", ahead of entries
                    // nested under it, such as "A\B.txt", in processing order.
                    items = items.OrderBy(x => x.FileName.Length).ToArray();

                    // Shared progress reporter. totalBytes is read atomically because workers may
                    // correct it once a file's real length is known. Example: 250 of 1,000 bytes
                    // sets Value 25. Returning true tells the caller that the run was cancelled.
                    Func<long, bool> progress = completed =>
                    {
                        context.Send(_ =>
                        {
                            var currentTotal = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                            if (currentTotal > 0)
                            {
                                dialog.TotalSize = (ulong)currentTotal;
                                dialog.Value = (ulong)(completed * 100) / (ulong)currentTotal;
                            }

                            dialog.Size = (ulong)completed;
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled) token.Cancel();
                        }, null);

                        return token.IsCancellationRequested;
                    };

                    // ParallelState is sized by the descriptor count, and the loop index idx is
                    // its slot. The FileContents lindex is the descriptor's position among all
                    // descriptors, so GetData still finds it after the filter and the sort above.
                    var parallel = new ParallelState(items.Length, progress);

                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, async idx =>
                    {
                        var item = items[idx];

                        // Directory entries only create the folder. They add nothing to itemsSoFar
                        // or to the byte progress, matching the totals above.
                        if (item.FileAttributes.HasFlag(FileAttributes.Directory))
                        {
                            var targetFolder = target.GetTargetFolder(item.FileName);
                            var uri = await targetFolder.CreateAsync(false);

                            if (uri != null) NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(uri));
                        }
                        else
                        {
                            // The name goes through AdjustFileName before it becomes the target
                            // file name.
                            var targetFile = target.GetTargetFile(item.FileName.AdjustFileName());

                            context.Send(_ =>
                                {
                                    dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(source, item.FileName);
                                    dialog.TargetPath = string.Format("{0}:{1}", target.Name, GetRelativePath(new FileItem(targetFile), target));

                                    // parallel.TotalBytes sums the bytes reported by all slots;
                                    // dividing by the current total gives the percentage.
                                    if (totalBytes > 0) dialog.Value = (ulong)(parallel.TotalBytes * 100 / totalBytes);

                                    dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                    if (dialog.IsCancelled) token.Cancel();
                                }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                // Asks the data object for this entry's contents, accepting either
                                // an HGLOBAL or an IStream medium.
                                var formatETC = new FORMATETC
                                {
                                    cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                                    dwAspect = DVASPECT.DVASPECT_CONTENT,
                                    lindex = Array.FindIndex(allDescriptors, d => d.FileName == item.FileName),
                                    tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                                };

                                STGMEDIUM medium;

                                // The medium filled here is released in the finally below on every
                                // path after this call returns.
                                comDataObj.GetData(ref formatETC, out medium);
                                try
                                {
                                    if (medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL) || medium.tymed.HasFlag(TYMED.TYMED_ISTREAM))
                                    {
                                        // The contents are copied into a new temporary file so
                                        // PutAsync can upload from a path with a known length. The
                                        // file is closed and deleted in the finally.
                                        var stream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
                                        var stm = DragDropHelper.GetStream(medium);
                                        try
                                        {
                                            {
                                                bool resume = false;
                                                // The first attempt creates a new file unless an
                                                // earlier "apply to all" answer chose overwrite or
                                                // resume.
                                                bool createNew = !overwriteAll && !resumeAll;

                                                var buffer = new byte[65536];
                                                // IStream.Read reports its byte count through a
                                                // pointer, so an unmanaged int is allocated for it
                                                // and freed in the finally.
                                                var pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
                                                try
                                                {
                                                    int bytesRead;

                                                    // Copies in 64 KiB (65,536-byte) chunks and keeps
                                                    // reading while a read fills the whole buffer.
                                                    // Example: 150,000 bytes are read as 65,536, 65,536
                                                    // and 18,928, and the short last read ends the loop.
                                                    do
                                                    {
                                                        stm.Read(buffer, buffer.Length, pcbRead);

                                                        bytesRead = Marshal.ReadInt32(pcbRead);

                                                        if (bytesRead > 0) await stream.WriteAsync(buffer, 0, bytesRead);
                                                    } while (bytesRead >= buffer.Length);
                                                }
                                                finally
                                                {
                                                    Marshal.FreeCoTaskMem(pcbRead);
                                                }

                                                await stream.FlushAsync();

                                                // Rewinds after the flush. The next step corrects
                                                // the byte total when the descriptor's size differs
                                                // from what was read: a descriptor saying 1,000
                                                // bytes for a 1,200-byte stream adds 200 to
                                                // totalBytes.
                                                stream.Position = 0;

                                                // Adjust total bytes if necessary ...

                                                if (item.Size != stream.Length) Interlocked.Add(ref totalBytes, (stream.Length - item.Size));

                                                while (true)
                                                {
                                                    try
                                                    {
                                                        // Uploads from the temporary file path. Byte
                                                        // progress is recorded in slot idx of the shared
                                                        // ParallelState, and the returned target replaces
                                                        // targetFile.
                                                        targetFile = await targetFile.PutAsync(stream.Name, stream.Length, createNew, resume || resumeAll, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                                                        Interlocked.Increment(ref itemsSoFar);

                                                        if (targetFile != null) NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                                                        // Success returns from the worker at once, so the
                                                        // counting lines at the end of the else branch run
                                                        // only after a handled error.
                                                        return;
                                                    }
                                                    catch (OneDriveStorageException ex)
                                                    {
                                                        Log.Exception(ex);

                                                        // Conflicts are resolved below; any other storage
                                                        // error goes to the per-item catch.
                                                        if (ex.HttpErrorCode == 409 /* HttpStatusCode.Conflict */)
                                                        {
                                                            var skip = false;

                                                            // With skipAll already set no prompt is shown, and
                                                            // the item is skipped below.
                                                            if (!skipAll)
                                                            {
                                                                lock (context)
                                                                {
                                                                    context.Send(_ =>
                                                                    {
                                                                        // Returns without prompting when the run is
                                                                        // cancelled or when another worker's answer already
                                                                        // applies to all, leaving the shared flags to decide
                                                                        // this item.
                                                                        if (token.IsCancellationRequested || overwriteAll || skipAll || resumeAll) return;

                                                                        var overwrite = false;
                                                                        bool chkSkipAll;
                                                                        // Cancel cancels the run, Ignore skips, No resumes
                                                                        // the partial upload, and OK overwrites. Any other
                                                                        // result leaves all three choices false, so the item
                                                                        // is retried without createNew and without resume.
                                                                        var result = TaskDialogHelper.RequestOverwriteItem(dialog.Handle, item.FileName, false, out chkSkipAll);

                                                                        switch (result)
                                                                        {
                                                                            case DialogResult.Cancel:
                                                                                token.Cancel();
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

                                                                        // A checked box turns the choice into the rule for
                                                                        // all later conflicts. Example: No with the box
                                                                        // checked sets resumeAll, so later items start with
                                                                        // createNew false and resume on.
                                                                        if (chkSkipAll)
                                                                        {
                                                                            skipAll = skip;
                                                                            overwriteAll = overwrite;
                                                                            resumeAll = resume;
                                                                        }
                                                                    }, null);

                                                                    token.Token.ThrowIfCancellationRequested();
                                                                }
                                                            }

                                                            // A skipped file is counted and its whole length is
                                                            // reported as progress, so the percentage can still
                                                            // reach 100. A true answer from SetProgress cancels
                                                            // the run.
                                                            if (skip || skipAll)
                                                            {
                                                                Interlocked.Increment(ref itemsSoFar);

                                                                if (parallel.SetProgress(idx, stream.Length)) token.Cancel();

                                                                return;
                                                            }

                                                            // Retries with createNew false, using the resume
                                                            // flags chosen above.
                                                            createNew = false;

                                                            continue;
                                                        }

                                                        throw;
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // Releases the COM stream, then closes and deletes the
                                            // temporary file, whether the upload succeeded, was
                                            // skipped or failed.
                                            if (stm != null) Marshal.ReleaseComObject(stm);
                                            stream.Close();
                                            FileHelper.Delete(stream.Name);
                                        }
                                    }
                                    else
                                    {
                                        // Thrown when the returned medium is neither HGLOBAL nor
                                        // IStream; the per-item catch handles it like any other
                                        // error.
                                        throw new ApplicationException("Unknown storage medium.");
                                    }
                                }
                                finally
                                {
                                    DragDropHelper.ReleaseStgMedium(ref medium);
                                }
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);

                                // A cancellation inside one item cancels the whole run, and the
                                // throw ends this worker.
                                if (ExceptionHelper.IsCanceled(exc))
                                {
                                    token.Cancel();
                                    token.Token.ThrowIfCancellationRequested();
                                }

                                if (items.Length > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested) return;

                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            // The prompt names the target path of the failed file;
                                            // Yes continues and any other answer cancels the run.
                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.Continue, exc.GetExceptionMessage(), targetFile.Path), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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

                            // Reached only after a handled error: the failed file is counted and
                            // its descriptor size is reported as finished.
                            Interlocked.Increment(ref itemsSoFar);

                            parallel.SetProgress(idx, item.Size);
                        }
                    }, token.Token);
                }, token.Token);
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Always tells the shell the drop is over with a Copy effect, whether the upload
                // finished, failed or was cancelled.
                var asyncOperation = DragDropHelper.GetAsync(dataObj);

                if (asyncOperation != null) asyncOperation.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);

                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Uploads local files and folders, walking the folders recursively and mirroring them
        /// under the target. A Move behaviour deletes each local file after its upload. Without the
        /// Asynchronous flag the caller's thread pumps window messages until the worker signals an
        /// event.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state)
        {
            var forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);
            var context = SynchronizationContext.Current;
            // The event exists only when the Asynchronous flag is absent. The worker's finally
            // sets it, and the wait loop below runs only while it exists.
            var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);
            
            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Moving,
                Mode = OperationMode.Preflight,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = Path.GetDirectoryName(items[0])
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
                        var resumeAll = false;
                        var overwriteAll = forceOverwrite;

                        // Names are measured from the parent of the first path after trailing
                        // separators are removed. Example: "C:\data\photos\" gives "C:\data", so
                        // files upload as "photos\..." under the target.
                        var parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                        // Discovery reports running totals, not increments, so the dialog totals
                        // are assigned directly. The returned flag asks DiscoverFiles to stop.
                        Func<ulong, ulong, bool> callback = (totalCount, totalSize) =>
                        {
                            context.Send(_ =>
                            {
                                dialog.TotalCount = totalCount;
                                dialog.TotalSize = totalSize;

                                if (dialog.IsCancelled) token.Cancel();
                            }, null);

                            return token.IsCancellationRequested;
                        };

                        // DiscoverFiles returns null only when the callback reports cancellation,
                        // which means the token is already cancelled, so the check below throws
                        // before a null list could be used.
                        var workItems = DiscoverFiles(items, callback);

                        token.Token.ThrowIfCancellationRequested();

                        // Order entries ... Fastest to Slowest

                        workItems.Sort((x, y) => x.FullName.Length.CompareTo(y.FullName.Length));

                        // Counts finished files across workers; it is changed only through
                        // Interlocked.
                        long itemsSoFar = 0;
                        // Totals are recomputed from the discovered list, counting files only, and
                        // replace the figures reported during discovery.
                        long totalBytes = workItems.OfType<FileInfo>().Sum(x => x.Length);

                        context.Send(_ =>
                        {
                            dialog.Mode = OperationMode.Run;
                            dialog.ShowsTimeRemaining = true;
                            dialog.TotalValue = 100;

                            dialog.TotalCount = (ulong)workItems.OfType<FileInfo>().Count();
                            dialog.TotalSize = (ulong)totalBytes;
                        }, null);

                        Func<long, bool> progress = completed =>
                        {
                            context.Send(_ =>
                            {
                                if (totalBytes > 0) dialog.Value = (ulong)(completed * 100) / (ulong)totalBytes;

                                dialog.Size = (ulong)completed;
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled) token.Cancel();
                            }, null);

                            return token.IsCancellationRequested;
                        };

                        // ParallelState is sized by the same count that the loop index runs over,
                        // so idx is a valid slot.
                        var parallel = new ParallelState(workItems.Count, progress);

                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop, async idx =>
                        {
                            var fi = workItems[idx];
                            // The relative name is measured from parentDirectory and then passed
                            // through AdjustFileName before it becomes a target path.
                            var relativeName = FileHelper.GetRelativePath(fi, parentDirectory);

                            var fileName = relativeName.AdjustFileName();

                            // Directories only create the matching folder and return, without
                            // touching the counters, since they are excluded from the totals.
                            if (fi.Attributes.HasFlag(FileAttributes.Directory))
                            {
                                var targetFolder = target.GetTargetFolder(fileName);
                                var uri = await targetFolder.CreateAsync(false);

                                if (uri != null) NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(uri));

                                return;
                            }

                            var targetFile = target.GetTargetFile(fileName);

                            context.Send(_ =>
                            {
                                dialog.ItemPath = fi.FullName;

                                if (totalBytes > 0) dialog.Value = (ulong)(parallel.TotalBytes * 100 / totalBytes);

                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled) token.Cancel();
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                var source = fi.FullName;
                                var resume = false;
                                // The first attempt creates a new file unless an earlier "apply to
                                // all" answer chose overwrite or resume.
                                var createNew = !overwriteAll && !resumeAll;

                                while (true)
                                {
                                    try
                                    {
                                        // Directories have returned above, so fi is a FileInfo
                                        // here. Progress for this file goes to slot idx.
                                        targetFile = await targetFile.PutAsync(source, ((FileInfo)fi).Length, createNew, resume || resumeAll, bytesUploaded => parallel.SetProgress(idx, bytesUploaded));

                                        // For a move, the local file is deleted only after its
                                        // upload succeeded.
                                        if (behavior.HasFlag(UploadBehavior.Move)) ShellFileOperationHelper.DeleteFiles(owner, new[] { fi.FullName }, true, true);

                                        if (targetFile != null) NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                                        // Unlike the virtual-file upload, success breaks out and
                                        // reaches the counting lines at the end of the worker.
                                        break;
                                    }
                                    catch (OneDriveStorageException ex)
                                    {
                                        Log.Exception(ex);

                                        if (ex.HttpErrorCode == 409 /* HttpStatusCode.Conflict */)
                                        {
                                            var skip = false;

                                            if (!skipAll)
                                            {
                                                lock (context)
                                                {
                                                    context.Send(_ =>
                                                    {
                                                        // Returns without prompting when the run is
                                                        // cancelled or an earlier "apply to all" answer
                                                        // covers this conflict.
                                                        if (token.IsCancellationRequested || overwriteAll || skipAll || resumeAll) return;

                                                        var overwrite = false;
                                                        bool chkSkipAll;
                                                        // Cancel cancels the run, Ignore skips, No resumes,
                                                        // and OK overwrites. The prompt shows the relative
                                                        // name of the file.
                                                        var result = TaskDialogHelper.RequestOverwriteItem(dialog.Handle, relativeName, false, out chkSkipAll);

                                                        switch (result)
                                                        {
                                                            case DialogResult.Cancel:
                                                                token.Cancel();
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

                                                        // Example: Ignore with the box checked sets skipAll
                                                        // and clears overwriteAll and resumeAll.
                                                        if (chkSkipAll)
                                                        {
                                                            skipAll = skip;
                                                            overwriteAll = overwrite;
                                                            resumeAll = resume;
                                                        }
                                                    }, null);

                                                    token.Token.ThrowIfCancellationRequested();
                                                }
                                            }

                                            // A skipped file is counted and its full length is
                                            // reported so the percentage stays correct.
                                            if (skip || skipAll)
                                            {
                                                Interlocked.Increment(ref itemsSoFar);

                                                if (parallel.SetProgress(idx, ((FileInfo)fi).Length)) token.Cancel();

                                                return;
                                            }

                                            // Retries without createNew, with resume set when the
                                            // user asked for it.
                                            createNew = false;

                                            continue;
                                        }

                                        throw;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);

                                // Cancellation ends only this item; the token is already
                                // cancelled, so the other workers stop at their next check.
                                if (ExceptionHelper.IsCanceled(exc)) return;

                                if (workItems.Count > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested) return;

                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            // Yes continues with the remaining files; any other
                                            // answer cancels the run.
                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.Continue, exc.GetExceptionMessage(), relativeName), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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

                            // Reached after success or a handled error: the file is counted and
                            // its full length is marked as transferred.
                            Interlocked.Increment(ref itemsSoFar);

                            parallel.SetProgress(idx, ((FileInfo)fi).Length);
                        }, token.Token);
                    }
                    finally
                    {
                        // Set in finally, so the waiting loop ends even when the worker throws.
                        if (@event != null) @event.Set();
                    }
                }, token.Token);

                // Non-null only when the Asynchronous flag was not passed. In that case the
                // caller's thread processes messages until the worker signals.
                if (@event != null)
                {
                    // Non-synchronous uploads pump the message loop every 250 ms while the worker
                    // runs, so the modeless dialog stays responsive. Exceptions from the task are
                    // observed once it has finished.
                    while (ManualResetEvent.WaitAny(new WaitHandle[] { @event }, TimeSpan.FromMilliseconds(250)) == System.Threading.WaitHandle.WaitTimeout)
                    {
                        Application.DoEvents();
                    }

                    // The event is disposed and cleared before awaiting, so it is not touched
                    // again after the worker has finished.
                    @event.Dispose();
                    @event = null;

                    await task;
                }
                else
                {
                    // Without the event the task is awaited directly and the caller's thread stays
                    // free.
                    await task;
                }
            }
            catch (Exception ex)
            {
                // Cancelled runs close silently; other failures are shown before the dialog is
                // closed.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// Downloads one blob into a caller-owned stream. The byte count is ignored and callback is
        /// polled as the cancel signal; a null callback never cancels.
        /// </summary>
        public async Task DownloadBlobAsync(ICloudBlobItem item, System.IO.Stream stream, Func<bool> callback)
        {
            if (item == null) throw new ArgumentNullException("item");
            if (stream == null) throw new ArgumentNullException("stream");

            Func<long, bool> progress = _ => callback != null && callback();

            if (item is IMountItem)
            {
                // Mount items write through a ProgressAwareStream so progress reaches the
                // callback; the wrapper is disposed when the download ends.
                using (var wrapper = new ProgressAwareStream(stream, progress))
                {
                    await ((IMountItem)item).DownloadAsync(wrapper);
                }
            }
            else
            {
                await ((FileItem)item).File.GetAsync(stream, progress);
            }
        }

        /// <summary>
        /// Downloads cloud items into a local folder while recreating their relative paths. Each
        /// file is written to a ".download" file first and renamed when complete. Returns false
        /// when the run ends through the outer catch, including cancellation, and true otherwise.
        /// </summary>
        public async Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state)
        {
            var context = SynchronizationContext.Current;
            // As in the other operations, the first item's parent is the base for every relative
            // path, so items must be non-empty.
            var source = items[0].GetParent();

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Downloading,
                Mode = OperationMode.Preflight,
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, source is AccountItem ? Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                TargetPath = target
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));
            var handleRef = dialog.HandleRef;

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                {
                    // Discovery reports increments per input item, so the totals are added to, not
                    // assigned.
                    Action<ulong, ulong> callback = (inc, incSize) => context.Send(_ =>
                    {
                        dialog.TotalCount += inc;
                        dialog.TotalSize += incSize;

                        if (dialog.IsCancelled) token.Cancel();
                    }, null);

                    // SkipPlaceholders keeps folder entries out of the result, so workItems holds
                    // only blobs and the cast to ICloudBlobItem below holds.
                    var workItems = await DiscoverAsync(handleRef, items, ListBehavior.SkipPlaceholders, token.Token, callback);

                    token.Token.ThrowIfCancellationRequested();

                    long itemsSoFar = 0;

                    // Missing sizes count as 0, and SetProgress uses the same rule later.
                    var totalBytes = workItems.Sum(x => x.Size ?? 0);

                    context.Send(_ =>
                    {
                        dialog.Mode = OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;
                    }, null);

                    // The Overwrite behaviour flag skips every existence prompt from the start.
                    var overwriteAll = behavior.HasFlag(DownloadBehavior.Overwrite);
                    var skipAll = false;

                    Func<long, bool> progress = completed =>
                    {
                        context.Send(_ =>
                        {
                            if (totalBytes > 0) dialog.Value = (ulong)(completed * 100) / (ulong)totalBytes;

                            dialog.Size = (ulong)completed;
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled) token.Cancel();
                        }, null);

                        return token.IsCancellationRequested;
                    };

                    // ParallelState is sized by workItems.Count, the same range the loop index
                    // runs over.
                    var parallel = new ParallelState(workItems.Count, progress);

                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, async idx =>
                    {
                        var item = workItems[idx];
                        var relativeName = GetRelativePath((ICloudBlobItem)item, source);
                        // The relative cloud path goes through AdjustLocalFileName before it is
                        // joined to the local target folder.
                        var targetFileName = Path.Combine(target, relativeName.AdjustLocalFileName());

                        context.Send(_ =>
                        {
                            if (item is IMountItem)
                            {
                                // Mount items are labelled with their mount point name and mount
                                // path instead of the source-relative name.
                                dialog.ItemPath = string.Format("{0}:{1}", ((IMountItem)item).GetMountPoint().Name, GetPath(item));
                            }
                            else
                            {
                                dialog.ItemPath = string.Format("{0}:{1}", source.Name.FormatEllipsis(), relativeName);
                            }

                            if (totalBytes > 0) dialog.Value = (ulong)(parallel.TotalBytes * 100 / totalBytes);

                            if (dialog.IsCancelled) token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        try
                        {
                            // Creates the local folder chain for nested paths;
                            // Directory.CreateDirectory does nothing for folders that already
                            // exist.
                            Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                            var fi = new FileInfo(targetFileName);

                            // Existing local files trigger a prompt unless overwriteAll is set.
                            // Because of the short-circuit, fi.Exists is not read here once
                            // overwrite is known.
                            if (!overwriteAll && fi.Exists)
                            {
                                var skip = false;

                                if (!skipAll)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (skipAll || overwriteAll || token.IsCancellationRequested) return;

                                            bool chkSkipAll;
                                            // Cancel cancels the run, Ignore skips, and any other
                                            // answer overwrites. The checked box turns the choice
                                            // into skipAll or overwriteAll, as in CopyMoveAsync.
                                            var result = TaskDialogHelper.RequestOverwriteFile(dialog.Handle, targetFileName, out chkSkipAll);

                                            switch (result)
                                            {
                                                case DialogResult.Cancel:
                                                    token.Cancel();
                                                    break;
                                                case DialogResult.Ignore:
                                                    skip = true;
                                                    break;
                                            }

                                            skipAll = skip && chkSkipAll;
                                            overwriteAll = !skip && chkSkipAll;
                                        }, null);

                                        token.Token.ThrowIfCancellationRequested();
                                    }
                                }

                                // Skipped files still count and report their full size so the
                                // percentage can reach 100.
                                if (skip || skipAll)
                                {
                                    Interlocked.Increment(ref itemsSoFar);

                                    if (parallel.SetProgress(idx, item.Size ?? 0)) token.Cancel();

                                    return;
                                }
                            }

                            // Data goes to a side file, for example "a.txt.download", so an
                            // interrupted download does not leave a partial file under the final
                            // name. The share flags let other processes read, write or delete it
                            // meanwhile.
                            var targetStream = new FileStream(targetFileName + ".download", FileMode.Create, FileAccess.Write, FileShare.Read | FileShare.Write | FileShare.Delete);

                            try
                            {
                                if (item is FileItem)
                                {
                                    // Plain files report downloaded bytes into slot idx; mount
                                    // blobs go through a ProgressAwareStream wrapper to do the
                                    // same.
                                    await ((FileItem)item).File.GetAsync(targetStream, bytesDownloaded => parallel.SetProgress(idx, bytesDownloaded));
                                }
                                else if (item is MountBlobItem)
                                {
                                    var mountItem = (MountBlobItem)item;

                                    using (var wrapper = new ProgressAwareStream(targetStream, bytesDownloaded => parallel.SetProgress(idx, bytesDownloaded)))
                                    {
                                        await mountItem.DownloadAsync(wrapper);
                                    }
                                }
                            }
                            finally
                            {
                                targetStream.Close();
                            }

                            // File.Move with two arguments does not overwrite, so an existing
                            // final file is deleted before the side file is renamed into place.
                            if (fi.Exists) FileHelper.Delete(targetFileName);

                            System.IO.File.Move(targetFileName + ".download", targetFileName);
                            // The local file gets the cloud item's last-modified time.
                            FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                        }
                        catch (Exception exc)
                        {
                            Log.Exception(exc);

                            // Cancellation inside one file cancels the whole run, and the throw
                            // ends this worker.
                            if (ExceptionHelper.IsCanceled(exc))
                            {
                                token.Cancel();
                                token.Token.ThrowIfCancellationRequested();
                            }

                            if (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                            {
                                // With IgnoreErrors an empty file is created under the final name
                                // and the run continues without a prompt.
                                System.IO.File.Create(targetFileName).Close();
                            }
                            else
                            {
                                if (workItems.Count > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested) return;

                                            dialog.Mode = OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();

                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(TalraRo.CloudXplorer.OneDrive.Properties.Error.Continue, exc.GetExceptionMessage(), relativeName), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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
                        }

                        // Reached after success, skip-free failure handling or IgnoreErrors:
                        // counts the file and marks its full size as transferred.
                        Interlocked.Increment(ref itemsSoFar);

                        parallel.SetProgress(idx, item.Size ?? 0);
                    }, token.Token);
                }, token.Token);
            }
            catch (Exception ex)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Any failure that reaches here, cancellation included, makes the method return
                // false.
                return false;
            }
            finally
            {
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }

            // Reached only when the worker finished without throwing.
            return true;
        }

        /// <summary>
        /// Opens the properties form for the selection, or does nothing if the selection is empty
        /// or any item fails CanShowProperties. The form is chosen in order: account details when
        /// the first item is an account, the mount form when any item is a mount item, the folder
        /// form when any item is a folder, and the file form when all items are files.
        /// </summary>
        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if (items == null || items.Length == 0 || items.Any(x => !CanShowProperties(x))) return;

            if (items[0] is AccountItem)
            {
                var accountItem = (AccountItem)items[0];
                var form = new AccountDetailsForm(accountItem.StorageAccount.AccountInfo) { ShowInTaskbar = true };

                // On OK the edited model becomes a new OneDrive StorageAccount that replaces the
                // old one in the account manager. ItemReplaced tells the views to swap the old
                // account node for the new one.
                form.FormClosed += (sender, e) =>
                {
                    if (form.DialogResult == DialogResult.OK)
                    {
                        var accountInfo = form.Controller.Model.ToStorageAccountInfo();

                        if (accountInfo != null)
                        {
                            var newAccount = new StorageAccount(accountInfo, StorageAccountType.OneDrive);

                            IoC.Resolve<IAccountManager>().Update((StorageAccount)accountItem.StorageAccount, newAccount);

                            NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, accountItem, new AccountItem(newAccount));
                        }
                    }
                };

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
            else if (items.All(x => x is FileItem))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new FilePropertiesForm(items));
            }
        }

        /// <summary>
        /// Intentionally empty: CanCreateNewContainer returns false, so this command is not
        /// offered.
        /// </summary>
        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
        }

        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            if (parent == null) throw new ArgumentNullException("parent");

            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
        }

        /// <summary>
        /// Decides the drop effect for data dragged over a target. Read-only targets, download-only
        /// data and unsupported formats get None. Cloud items must come from the same account
        /// without crossing drives or dropping into themselves, or from another account type that
        /// supports signatures. Local file drops are accepted, and virtual file groups are accepted
        /// when the source supports asynchronous transfer.
        /// </summary>
        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
        {
            if (data == null) throw new ArgumentNullException("data");
            // A null target ends with None before its account is read.
            if (target == null) return DragDropEffects.None;

            if (target.StorageAccount.IsReadOnly) return DragDropEffects.None;
            if (target is IMountPoint && ((IMountPoint)target).IsReadOnly) return DragDropEffects.None;
            if (target is IMountItem && ((IMountItem)target).GetMountPoint().IsReadOnly) return DragDropEffects.None;

            if (data.GetDataPresent(CFSTR_DOWNLOADONLY)) return DragDropEffects.None;

            if (data.GetDataPresent(typeof(ICloudItem[])))
            {
                var items = data.GetData(typeof(ICloudItem[])) as ICloudItem[];

                if (items != null && items.Length > 0)
                {
                    var account = items[0].StorageAccount;

                    if (target.StorageAccount.Type != account.Type)
                    {
                        // Cross-type drops need signed source addresses, so the source manager
                        // must support signatures. Containers and mount items cannot be
                        // transferred that way.
                        if (!IoC.Resolve<IStorageManager>(account.Type).SupportsSignatures() || (items.Any(x => x is ICloudContainerItem) || items.Any(x => x is IMountItem))) return DragDropEffects.None;
                    }
                    else if (target.StorageAccount.Equals(account))
                    {
                        // Dropping items back onto their own parent is allowed only for blobs,
                        // which CopyMoveAsync then copies under a renamed name. A folder dropped
                        // there gets None.
                        if (target.Equals(items[0].GetParent()))
                        {
                            if (items.Any(x => !(x is ICloudBlobItem))) return DragDropEffects.None;
                        }

                        // Collects the target and every ancestor, so dragging folder A onto A or
                        // onto A/B/C finds A in the list and is refused.
                        var ancestors = new List<ICloudItem>() { target };

                        for (var parent = target.GetParent(); parent != null; parent = parent.GetParent()) ancestors.Add(parent);

                        foreach (var item in items)
                        {
                            // Items must derive from StorageItemBase to be moved or copied within
                            // the account.
                            if (!(item is StorageItemBase)) return DragDropEffects.None;
                            if (!(item is ICloudBlobItem) && ancestors.Contains(item)) return DragDropEffects.None;
                        }

                        // Account roots and non-remote folders have a null drive ID. The
                        // comparison ignores case and treats two nulls as equal, so drops within
                        // the same drive pass and drops across drives are refused.
                        var destDriveId = target is FolderItem ? ((FolderItem)target).Folder.Properties.RemoteDriveId : null;
                        var sourceFolder = (items[0] is FolderItem ? items[0] : items[0].GetParent()) as FolderItem;
                        var sourceDriveId = sourceFolder == null ? null : sourceFolder.Folder.Properties.RemoteDriveId;

                        if (!string.Equals(destDriveId, sourceDriveId, StringComparison.InvariantCultureIgnoreCase)) return DragDropEffects.None;
                    }
                    else
                    {
                        // A different account of the same type gets None here.
                        return DragDropEffects.None;
                    }
                }
                else
                {
                    return DragDropEffects.None;
                }
            }
            else if (data.GetDataPresent(DataFormats.FileDrop))
            {
                // Do nothing ...
            }
            else
            {
                if (data.GetDataPresent("FileGroupDescriptorW"))
                {
                    // Virtual files are accepted only when the source supports asynchronous
                    // transfer, which DropAsync needs to start the upload.
                    if (!DragDropHelper.IsAsync(data)) return DragDropEffects.None;
                }
                else
                {
                    return DragDropEffects.None;
                }
            }

            // Bit value 4 in keyState selects Move, otherwise Copy, masked by what the source
            // allows. Example: keyState 5 gives 5 & 4 = 4, so Move.
            return allowedEffects & ((keyState & 4) == 4 ? DragDropEffects.Move : DragDropEffects.Copy);
        }

        /// <summary>
        /// Builds the drag data for cloud items, or returns null for an empty selection, accounts
        /// or remote folders. Besides the item array it offers a Copy effect and file paths under
        /// hdropTarget, so shell targets see a plain file drop.
        /// </summary>
        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            if (items == null || items.Length == 0 || items.Any(x => x is AccountItem)) return null;
            if (items.Any(x => x is FolderItem && ((FolderItem)x).Folder.Properties.IsRemote)) return null;

            // The first entry is keyed by the array type's name, which lets GetDragDropEffects and
            // DropAsync read it back with GetData(typeof(ICloudItem[])).
            var dataObject = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(typeof(ICloudItem[]).ToString(), items),
                new KeyValuePair<string, object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                new KeyValuePair<string, object>(CFSTR_DROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                new KeyValuePair<string, object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray())
            };

            // Marks drags containing mount items as download-only, so GetDragDropEffects refuses
            // them as drops onto cloud targets.
            if (items.Any(x => x is IMountItem)) dataObject.Add(new KeyValuePair<string, object>(CFSTR_DOWNLOADONLY, new MemoryStream(BitConverter.GetBytes(1))));

            return dataObject.ToArray();
        }

        /// <summary>
        /// Routes a drop by data format, in this order: cloud items go to CopyMoveAsync, local
        /// paths to the path-based UploadAsync, and virtual file groups to the data-object
        /// UploadAsync.
        /// </summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            if (dataObj.GetDataPresent(typeof(ICloudItem[])))
            {
                var items = dataObj.GetData(typeof(ICloudItem[])) as ICloudItem[];

                if (items != null && items.Length > 0)
                {
                    // The Move flag in the effects chooses between move and copy.
                    await CopyMoveAsync(owner, items, target, effects.HasFlag(DragDropEffects.Move) ? StorageOperationType.Move : StorageOperationType.Copy);
                }
            }
            else if (dataObj.GetDataPresent(DataFormats.FileDrop))
            {
                var items = dataObj.GetData(DataFormats.FileDrop) as string[];

                if (items != null && items.Length > 0)
                {
                    var behavior = UploadBehavior.None;

                    if (DragDropHelper.IsAsync(dataObj))
                    {
                        behavior |= UploadBehavior.Asynchronous;

                        // When the source supports asynchronous transfer, the operation is started
                        // before the upload and ended in the finally below.
                        var async = DragDropHelper.GetAsync(dataObj);

                        if (async != null) async.StartOperation(IntPtr.Zero);
                    }

                    if (effects.HasFlag(DragDropEffects.Move))
                    {
                        behavior |= UploadBehavior.Move;
                    }

                    try
                    {
                        // false is passed as the state argument.
                        await UploadAsync(owner, items, target, behavior, false);
                    }
                    finally
                    {
                        var asyncOperation = DragDropHelper.GetAsync(dataObj);

                        // EndOperation runs only when StartOperation was called above, as recorded
                        // by the Asynchronous flag.
                        if (asyncOperation != null && behavior.HasFlag(UploadBehavior.Asynchronous)) asyncOperation.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                    }
                }
            }
            else
            {
                if (dataObj.GetDataPresent("FileGroupDescriptorW"))
                {
                    try
                    {
                        var stream = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;

                        if (stream != null)
                        {
                            // Descriptors whose attribute field is zero are dropped. Only the
                            // entries left are uploaded, while the upload still locates contents
                            // by position among all descriptors.
                            var items = DragDropHelper.EnumDescriptors(stream).Where(x => x.FileAttributes > 0).ToArray();

                            if (items.Length > 0)
                            {
                                var async = DragDropHelper.GetAsync(dataObj);

                                if (async != null)
                                {
                                    // The upload's own finally calls EndOperation, so the
                                    // operation is not ended here. Without the asynchronous
                                    // interface nothing is uploaded.
                                    async.StartOperation(IntPtr.Zero);

                                    await UploadAsync(owner, dataObj, items, target);
                                }
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        // Errors are only logged; a drop handler has no dialog of its own to
                        // report them.
                        Log.Exception(exc);
                    }
                }
            }
        }

        public ICloudItem GetContainer(ICloudItem item)
        {
            return null;
        }

        /// <summary>
        /// Builds a child folder reference by name under an account root or a folder; other parents
        /// return null.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null) throw new ArgumentNullException("item");

            if (parent is ICloudAccountItem)
            {
                var account = parent.StorageAccount;
                var storage = new OneDriveStorage(account);

                return new FolderItem(storage.GetFolderReference(name));
            }

            if (parent is ICloudFolderItem)
            {
                var folderItem = (FolderItem)parent;

                return new FolderItem(folderItem.Folder.GetFolderReference(name));
            }

            return null;
        }

        /// <summary>
        /// Lists a node's children as cloud items. Mount items and mount points list through their
        /// mount point; account roots and containers list the drive root; anything else is treated
        /// as a folder. Behaviour flags choose folders, files and flattening, and files recognised
        /// as mount points come back as mount points.
        /// </summary>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            if (item == null) throw new ArgumentNullException("item");

            if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;
                var mountPoint = mountItem.GetMountPoint();

                // Mount items list the entries under their own prefix; a mount point passes null
                // to list from its root.
                return await mountPoint.ListAsync(mountItem.MountInfo.Prefix, behavior, token);
            }

            if (item is MountPoint)
            {
                var mountPoint = (MountPoint)item;

                return await mountPoint.ListAsync(null, behavior, token);
            }

            var account = item.StorageAccount;
            var flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);
            IEnumerable<IOneDriveItem> listItems;

            if (item is ICloudAccountItem || item is ICloudContainerItem)
            {
                listItems = await new OneDriveStorage(account).ListFilesAsync(owner, null, flattenHierarchy, token);
            }
            else
            {
                listItems = await new OneDriveStorage(account).ListFilesAsync(owner, ((FolderItem)item).Folder, flattenHierarchy, token);
            }

            // Folders without Files keeps folders, plus files recognised as mount points when
            // MountPoints is set. Files without Folders keeps files only. Both flags or neither
            // leave the list unfiltered.
            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (!behavior.HasFlag(ListBehavior.Files))
                {
                    listItems = listItems.Where(x =>
                    {
                        if (x is Folder) return true;
                        if (behavior.HasFlag(ListBehavior.MountPoints) && x is File && MountPointManager.IsMountPoint(new FileItem((File)x))) return true;

                        return false;
                    }).Cast<IOneDriveItem>();
                }
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                listItems = listItems.OfType<File>().Cast<IOneDriveItem>();
            }

            // Select is deferred, so the items, including the mount point checks, are built each
            // time the result is enumerated.
            return listItems.Select(x =>
            {
                if (x is Folder)
                {
                    return (ICloudItem)new FolderItem((Folder)x);
                }

                var fileItem = new FileItem((File)x);

                var mountPoint = MountPointManager.IsMountPoint(fileItem) ? MountPointManager.CreateMountPoint(fileItem) : null;

                return mountPoint ?? ((ICloudItem)fileItem);
            });
        }

        /// <summary>
        /// No custom columns; the column members below keep their defaults.
        /// </summary>
        public ColumnHeader[] GetCustomColumns()
        {
            return new ColumnHeader[0];
        }

        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            return null;
        }

        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
        }

        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
        }

        /// <summary>
        /// Returns 0, so every pair of items compares as equal.
        /// </summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            return 0;
        }

        /// <summary>
        /// Flattens a selection into a list of items and reports one (count, size) increment per
        /// input item. Folders always expand to their whole hierarchy, while account roots expand
        /// only with ExpandContainers and are never added themselves. SkipPlaceholders leaves out
        /// folder entries, including the selected folder. Example: a folder holding files of 10 and
        /// 20 bytes and one subfolder yields 2 files, the subfolder and the folder, and reports (2,
        /// 30).
        /// </summary>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            var skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            var expandDrives = behavior.HasFlag(ListBehavior.ExpandContainers);

            var result = new List<ICloudItem>();

            foreach (var item in items)
            {
                ulong increment = 0;
                ulong incrementSize = 0;

                if (item is AccountItem || item is FolderItem)
                {
                    if (item is FolderItem || expandDrives)
                    {
                        IEnumerable<IOneDriveItem> folderItems;

                        if (item is AccountItem)
                        {
                            // The account root lists its hierarchy from OneDriveStorage; a folder
                            // lists from its own Folder.
                            folderItems = await new OneDriveStorage(item.StorageAccount).ListFilesHierarchyAsync(owner, token);
                        }
                        else
                        {
                            folderItems = await ((FolderItem)item).Folder.ListFilesHierarchyAsync(owner, token);
                        }

                        foreach (var x in folderItems)
                        {
                            if (!skipPlaceholder || !(x is Folder))
                            {
                                result.Add(!(x is Folder) ? (ICloudItem)new FileItem((File)x) : (ICloudItem)new FolderItem((Folder)x));

                                // Only files add to the count and size; folders are listed but do
                                // not count.
                                if (x is File)
                                {
                                    increment++;
                                    incrementSize += (ulong)((File)x).Properties.Length.Value;
                                }
                            }
                        }
                    }

                    if (item is AccountItem) continue;

                    // The selected folder comes after its contents in the result.
                    if (!skipPlaceholder) result.Add(item);
                }
                else if (item is FileItem)
                {
                    result.Add(item);

                    increment++;
                    incrementSize += (ulong)(item.Size ?? 0);
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);

                    increment++;
                    // Mount blobs take their size from MountInfo, and a missing size counts as 0.
                    incrementSize += (ulong)(((IMountItem)item).MountInfo.Size ?? 0);
                }
                else if (item is MountFolderItem)
                {
                    var prefix = ((MountFolderItem)item).MountInfo.Prefix;
                    // A mount folder expands to the files under its prefix, flattened; the mount
                    // folder itself is not added.
                    var mountFolderItems = await ((MountFolderItem)item).MountPoint.ListAsync(prefix, ListBehavior.FlattenHierarchy | ListBehavior.Files, token);

                    foreach (var mountItem in mountFolderItems)
                    {
                        result.Add(mountItem);

                        increment++;
                        incrementSize += (ulong)(mountItem.Size ?? 0);
                    }
                }

                // Invoked after each input item; cancellation is then checked, so a long selection
                // stops between items.
                if (callback != null) callback(increment, incrementSize);

                token.ThrowIfCancellationRequested();
            }

            return result;
        }

        /// <summary>
        /// Walks local paths recursively into FileInfo and DirectoryInfo entries, adding each
        /// directory before its contents. Returns null when the callback asks to stop, and a nested
        /// null is passed up. A path that throws is logged and left out.
        /// </summary>
        private static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            ulong totalCount = 0;
            ulong totalSize = 0;

            var result = new List<FileSystemInfo>();

            foreach (var item in items)
            {
                try
                {
                    var targetObject = new FileInfo(item);

                    // Entries with positive attributes and no Directory flag are files; anything
                    // else is opened as a directory.
                    if (targetObject.Attributes > 0 && !targetObject.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        result.Add(targetObject);

                        totalCount++;
                        totalSize += (ulong)targetObject.Length;
                    }
                    else
                    {
                        var folder = new DirectoryInfo(item);

                        result.Add(folder);

                        // Each nested call reports through a lambda that adds the reported count
                        // and size to this call's totals and passes the new totals to this call's
                        // own callback. A true answer from there travels back up.
                        var subItems = DiscoverFiles(folder.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                        {
                            totalCount += count;
                            totalSize += size;

                            return callback(totalCount, totalSize);
                        });

                        if (subItems != null)
                        {
                            result.AddRange(subItems);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                }
            }

            // Reports the final totals, and returns null when the callback answers true.
            if (callback(totalCount, totalSize)) return null;

            return result;
        }

        /// <summary>
        /// Always returns null with path set to null.
        /// </summary>
        public IStorageAccount ParseUri(string value, out string path)
        {
            path = null;

            return null;
        }

        public string GetFullName(ICloudItem item)
        {
            return item.Name;
        }

        #endregion

        /// <summary>
        /// Chooses copy or move behaviour in CopyMoveAsync.
        /// </summary>
        internal enum StorageOperationType { Copy, Move }
    }
}
