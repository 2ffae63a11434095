/*
 * Gives Google Storage accounts their behaviour in the explorer and is exported through MEF under
 * the GoogleStorage account type, with a new instance for each import. The Can and Supports
 * methods decide which UI commands are enabled. They check the item's kind, whether the account or
 * mount point is read-only, and an object's IsLive flag. The path and URI methods branch on item
 * type and format names for display. Delete and rename capture the UI synchronization context and
 * show an OperationsProgressDialog. They then run the storage work inside Task.Run, report
 * non-cancellation errors over the dialog, and close and dispose the dialog in every outcome.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Mount;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]
    public partial class GsStorageManager : IStorageManager
    {
        /// <summary>
        /// Windows shell clipboard format name under which the preferred drop effect, copy or move,
        /// is registered.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        /// <summary>
        /// Folders can always be copied, and objects can be copied unless they are explicitly not
        /// live; every other kind, and null, returns false; no read-only check is made because
        /// copying leaves the source unchanged.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {

            if (item is FolderItem)
            {
                return true;
            }
            else if (item is ObjectItem)
            {
                var objItem = (ObjectItem) item;

                // A missing IsLive value counts as live, so only an explicit false blocks the
                // action: null gives true, true gives true, false gives false.
                return objItem.Object.Properties.IsLive == null ||
                       objItem.Object.Properties.IsLive.Value;
            }

            return false;
        }

        /// <summary>
        /// Same rules as CanCopy, plus a read-only account blocks moving; a null item passes the
        /// guard and ends in the final false.
        /// </summary>
        public bool CanMove(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is FolderItem)
            {
                return true;
            }
            else if (item is ObjectItem)
            {
                var objItem = (ObjectItem)item;

                return objItem.Object.Properties.IsLive == null ||
                       objItem.Object.Properties.IsLive.Value;
            }

            return false;
        }

        /// <summary>
        /// The item must not be null, because StorageAccount is read before any type test.
        /// </summary>
        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // A mount item is deletable only when the mount point that owns it is writable.
            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            // Buckets, folders and objects all reach this line and are deletable; only the account
            // root is refused.
            return !(item is AccountItem);
        }

        /// <summary>
        /// Objects follow the live rule, mount items follow their mount point, and buckets cannot
        /// be renamed; folders and the account item fall through to true, and RenameAsync treats an
        /// account rename as a display-name change.
        /// </summary>
        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is ObjectItem)
            {
                var objItem = (ObjectItem)item;

                return objItem.Object.Properties.IsLive == null ||
                       objItem.Object.Properties.IsLive.Value;
            }
            else if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }
            else if (item is BucketItem)
            {
                return false;
            }

            return true;
        }

        public bool CanShowProperties(ICloudItem item)
        {
            // Properties are hidden only for items that are both mount items and containers, so a
            // mounted container gives false while a mounted blob gives true.
            return !(item is IMountItem) || !(item is ICloudContainerItem);
        }

        public bool SupportsSignatures()
        {
            return true;
        }

        public bool SupportsContainers()
        {
            return true;
        }

        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // A mount point is tested before mount items so that it uses its own IsReadOnly flag
            // rather than looking up an owning mount point.
            if (item is IMountPoint)
            {
                return !((IMountPoint)item).IsReadOnly;
            }
            else if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }

            // The account root is not a paste target; buckets, folders and objects are.
            return !(item is AccountItem);
        }

        /// <summary>
        /// Unlike CanCopy, this accepts mount items that are not containers and makes no read-only
        /// check.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem)
            {
                return !(item is ICloudContainerItem);
            }
            else if (item is FolderItem)
            {
                return true;
            }
            else if (item is ObjectItem)
            {
                var objItem = (ObjectItem) item;

                return objItem.Object.Properties.IsLive == null ||
                       objItem.Object.Properties.IsLive.Value;
            }

            return false;
        }

        public bool SupportsCut(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // Mount items of either kind, container or not, can be cut when their mount point is
            // writable.
            if (item is IMountItem)
            {
                return !((IMountItem)item).GetMountPoint().IsReadOnly;
            }
            else if (item is FolderItem)
            {
                return true;
            }
            else if (item is ObjectItem)
            {
                var objItem = (ObjectItem) item;

                return objItem.Object.Properties.IsLive == null ||
                       objItem.Object.Properties.IsLive.Value;
            }

            return false;
        }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // Containers (buckets) are created only from the account root.
            return item is AccountItem;
        }

        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // New folders go inside a bucket or inside another folder.
            return item is BucketItem || item is FolderItem;
        }

        /// <summary>
        /// Only objects can produce a presigned URL, with expiration and state passed through
        /// unchanged; other kinds return null.
        /// </summary>
        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            if (item == null) { throw new ArgumentNullException("item"); }

            if (item is ObjectItem)
            {
                var objItem = (ObjectItem) item;

                return objItem.Object.GetPresignedUrl(expiration, state);
            }

            return null;
        }

        public string GetUri(ICloudItem item)
        {
            if (item == null) { throw new ArgumentNullException("item"); }

            if (item is AccountItem)
            {
                var accountItem = (AccountItem) item;
                return accountItem.StorageAccount.AccountInfo.BaseUri.ToString();
            }
            else if (item is BucketItem)
            {
                var bucketItem = (BucketItem)item;
                // Stored URIs are unescaped for display, so %20 is shown as a space.
                return Uri.UnescapeDataString(bucketItem.Bucket.Uri);
            }
            else if (item is FolderItem)
            {
                var folderItem = (FolderItem)item;
                return Uri.UnescapeDataString(folderItem.Folder.Uri);
            }
            else if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;
                // A mount item's URI is built recursively from its mount point's URI plus the
                // unescaped mount path with its trailing slash removed; with mount point URI U and
                // path "docs/a%20b/" the result is "U/docs/a b".
                return String.Format("{0}/{1}", GetUri(mountItem.GetMountPoint()), Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
            }

            // Any item not matched above is cast to ObjectItem, so an unrelated item type throws
            // InvalidCastException here.
            var objItem = (ObjectItem)item;
            return Uri.UnescapeDataString(objItem.Object.Uri);
        }

        public string GetPath(ICloudItem item)
        {
            if (item == null) { throw new ArgumentNullException("item"); }

            if (item is AccountItem)
            {
                return Resources.Root;
            }
            else if (item is BucketItem)
            {
                var bucketItem = (BucketItem)item;
                return bucketItem.Name;
            }
            else if (item is FolderItem)
            {
                var folderItem = (FolderItem) item;
                // Folder prefixes end with a slash, which is trimmed: "photos/raw/" becomes
                // "photos/raw".
                return folderItem.Folder.Prefix.TrimEnd('/');
            }
            else if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;
                return mountItem.MountInfo.Path.TrimEnd('/');
            }

            var objItem = (ObjectItem)item;
            return objItem.Object.Path;
        }

        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            if (item is ObjectItem)
            {
                var objItem = (ObjectItem)item;
                // With no parent given, the path is relative to the object's own parent.
                return objItem.GetRelativePath(parent ?? item.GetParent());
            }

            // Blob items that are not objects are treated as mounted blobs; without a parent they
            // are named by their mount name alone.
            var mountItem = (MountBlobItem) item;

            if (parent == null)
            {
                return mountItem.MountInfo.Name;
            }
            else
            {
                return mountItem.GetRelativePath(parent);
            }
        }

        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            if (item is FolderItem)
            {
                var folderItem = (FolderItem)item;
                return folderItem.GetRelativePath(parent ?? item.GetParent());
            }

            // Only Google Storage folders have a relative path here; other folder items return
            // null.
            return null;
        }

        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null) { throw new ArgumentNullException("item"); }

            if (item is AccountItem)
            {
                return Resources.Root;
            }
            else if (item is BucketItem)
            {
                var bucketItem = (BucketItem)item;
                return bucketItem.Name;
            }
            else if (item is FolderItem)
            {
                var folderItem = (FolderItem) item;
                var folder = folderItem.Folder;

                // Folder and object paths are prefixed with the bucket name: bucket "b" and prefix
                // "x/y/" give "b/x/y", and object path "x/f.txt" gives "b/x/f.txt"; mount paths
                // are returned without this prefix.
                return String.Format("{0}/{1}", folder.Bucket.Name, folder.Prefix.TrimEnd('/'));
            }
            else if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;
                return mountItem.MountInfo.Path.TrimEnd('/');
            }

            var objItem = (ObjectItem)item;
            var obj = objItem.Object;

            return String.Format("{0}/{1}", obj.Bucket.Name, obj.Path);
        }

        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return CopyMoveAsync(owner, items, target, StorageOperationType.Copy);
        }

        /// <summary>
        /// Deletes without any dialog, looking only at blob items and skipping those CanDelete
        /// refuses, in parallel with TaskHelper.Dop as the degree of parallelism.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items != null)
            {
                var fileItems = items.OfType<ICloudBlobItem>().ToArray();

                // Indexes are enumerated rather than items, and each worker reads its item from
                // the array.
                await ParallelHelper.ForEachAsync(fileItems.Select((item, idx) => idx), TaskHelper.Dop, async idx =>
                {
                    var item = fileItems[idx];

                    if (CanDelete(item))
                    {
                        var obj = ((ObjectItem)item).Object;

                        try
                        {
                            await obj.DeleteAsync(false);

                            // For a placeholder object the deletion is reported against the
                            // parent, so the parent view refreshes instead of a single entry.
                            if (obj.IsPlaceholder)
                            {
                                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item.GetParent());
                            }
                            else
                            {
                                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                            }
                        }
                        catch (GoogleStorageException e)
                        {
                            Log.Exception(e);
                        }
                    }
                });
            }
        }

        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            string query;

            // The confirmation text gives a count when several items are chosen, or otherwise
            // names the single item by its kind; items must be non-empty, since items[0] is read
            // in both this branch and the next.
            if (items.Length > 1)
            {
                query = String.Format(Resources.DeleteMultipleItems, 
                    items.Length);
            }
            else
            {
                var item = items[0];

                if (item is BucketItem)
                {
                    query = String.Format(Resources.DeleteBucket,
                        item.Name);
                }
                else if (item is FolderItem)
                {
                    query = String.Format(Resources.DeleteFolder,
                        item.Name);
                }
                else
                {
                    query = String.Format(Resources.DeleteObject,
                        item.Name);
                }
            }

            // The first item's parent serves as the source path shown in the dialog and is passed
            // on to DeleteItemsAsync.
            var source = items[0].GetParent();

            // get current thread synchronization context
            var context = SynchronizationContext.Current;

            var dialog = new OperationsProgressDialog
            {
                Action = OperationAction.Deleting,
                Mode = OperationMode.Preflight,
                DisplaysTargetPath = false,
                SourcePath = String.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))
            };

            dialog.ResetTimer();

            dialog.ShowDialog(new Win32Window(owner));

            var handleRef = dialog.HandleRef;

            // The token goes both to Task.Run and to DeleteItemsAsync, and is disposed only after
            // the work has finished or failed.
            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                {

                    await DeleteItemsAsync(context, dialog, query, token, items, includeHidden, handleRef, source);
                }, token.Token);
            }
            catch (Exception e)
            {
                // Cancellation ends silently; any other error halts the dialog, stops its timer
                // and shows a modal error over it.
                if (!ExceptionHelper.IsCanceled(e))
                {
                    dialog.Mode = OperationMode.ErrorsHalted;

                    dialog.SuspendTimer();

                    TaskDialogMessageBox.Show(dialog.Handle, 
                        ExceptionHelper.GetExceptionMessage(e), 
                        Resources.CloudXplorer,
                        System.Windows.Forms.MessageBoxButtons.OK, 
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs on success, cancellation and error alike, so the dialog never stays open.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Returns true only for an account rename; folder and object renames return false even
        /// when they succeed, with the view updated through change notifications instead.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null) { throw new ArgumentNullException("item"); }
            if (String.IsNullOrEmpty(newName)) { throw new ArgumentNullException("newName"); }

            if (item is AccountItem)
            {
                var accountItem = (AccountItem) item;
                // Only the account's display name changes, and it is saved through the account
                // manager on a worker thread.
                accountItem.StorageAccount.AccountInfo.DisplayName = newName;

                await Task.Run(() => IoC.Resolve<IAccountManager>().Save());

                return true;
            }
            else if (item is FolderItem)
            {
                var folderItem = (FolderItem) item;
                var folder = folderItem.Folder;
                // The new folder reference is built under the same parent folder, or under the
                // bucket when the folder is at the root.
                var newFolder = folder.Parent == null ? folder.Bucket.GetFolderReference(newName) : folder.Parent.GetFolderReference(newName);

                // The new folder is announced before the move begins.
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(newFolder));

                // A folder rename is carried out as a Rename-type copy-move of the whole folder
                // into the new folder.
                await CopyMoveAsync(owner, new [] { item }, new FolderItem(newFolder), StorageOperationType.Rename);
            }
            else
            {
                var objItem = (ObjectItem)item;
                var obj = objItem.Object;

                var newObj = obj.Parent == null ? obj.Bucket.GetObjectReference(newName) : obj.Parent.GetObjectReference(newName);

                var source = item.GetParent();

                // get current thread synchronization context
                var context = SynchronizationContext.Current;

                var dialog = new OperationsProgressDialog
                {
                    Action = OperationAction.Renaming,
                    Mode = OperationMode.Run,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = String.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                    TotalCount = 1,
                    TotalSize = (ulong)obj.Properties.Length.GetValueOrDefault()
                };

                dialog.ShowDialog(new Win32Window(owner));

                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        // If the target name already exists, the user is asked through the
                        // captured context; declining leaves both objects untouched and raises no
                        // error.
                        if (!await newObj.ExistsAsync() || PromptOverwrite(context, dialog.Handle, newObj.Name))
                        {
                            // A rename is a server-side copy to the new reference, built under the
                            // same parent folder (or the bucket at the root), then a delete.
                            await newObj.CopyFromAsync(obj);
                            // The delete runs only after the copy has finished, so if the copy
                            // throws the original object remains.
                            await obj.DeleteAsync();

                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, new ObjectItem(obj));
                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ObjectItem(newObj));
                        }
                    }, token.Token);
                }
                catch (Exception e)
                {
                    // Same error handling as DeleteAsync: cancellation is silent and other errors
                    // are shown over the halted dialog.
                    if (!ExceptionHelper.IsCanceled(e))
                    {
                        dialog.Mode = OperationMode.ErrorsHalted;

                        dialog.SuspendTimer();

                        TaskDialogMessageBox.Show(dialog.Handle,
                            ExceptionHelper.GetExceptionMessage(e),
                            Resources.CloudXplorer,
                            System.Windows.Forms.MessageBoxButtons.OK,
                            System.Windows.Forms.MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    token.Dispose();
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }

            return false;
        }
        
        /// <summary>
        /// Uploads the single local file into the target blob's parent and passes the target blob
        /// on as the final argument; a null or empty path or a null target throws first.
        /// </summary>
        public Task UploadBlobAsync(System.Runtime.InteropServices.HandleRef owner, string item, Common.Storage.ICloudBlobItem targetBlob, UploadBehavior behavior, object state)
        {
            if (String.IsNullOrEmpty(item)) { throw new ArgumentNullException("item"); }
            if (targetBlob == null) { throw new ArgumentNullException("targetBlob"); }

            return UploadAsync(owner, new string[] {item}, targetBlob.GetParent(), behavior, targetBlob);
        }
    }
}
