/*
 * Implements the storage-manager contract for Amazon S3 accounts and is exported through MEF under
 * the AmazonS3 account type, with a new instance created for each import. The Can and Supports
 * predicates decide, by item kind, what the UI may offer: Glacier objects and objects whose IsLive
 * flag is false are excluded, and read-only accounts or mount points block changes. The path and
 * URI helpers map each item kind (account, bucket, folder, mount item, object) to a display or
 * address string. Delete and rename ask for confirmation or show an OperationsProgressDialog, then
 * run the S3 work inside Task.Run. They send dialog updates back through the
 * SynchronizationContext captured on the calling thread. Copy, folder rename and upload pass the
 * work to CopyMoveAsync, SilentDeleteItemAsync and UploadAsync.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Amazon.S3;
using S3StorageClass = TalraRo.CloudXplorer.AmazonS3.Infrastructure.S3StorageClass;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Mount;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public partial class S3StorageManager : IStorageManager
    {
        #region Constants

        /// <summary>
        /// String identifiers kept as public constants for data-format handling; the first matches
        /// the Windows shell clipboard format name for the preferred drop effect.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        #endregion

        /// <summary>
        /// Tells CopyMoveAsync which operation it runs: CopyAsync passes Copy, and RenameAsync
        /// passes Rename for folders.
        /// </summary>
        internal enum StorageOperationType { Copy, Move, Rename }

        #region IStorageManager Members

        /// <summary>
        /// Copy eligibility ignores whether the account is read-only, because copying only reads
        /// the source. Folders always qualify. Objects qualify unless they are in Glacier, or
        /// unless IsLive has a value of false. An IsLive of null counts as copyable. Buckets,
        /// accounts, mount items and null all return false.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            if (item is FolderItem)
            {
                return true;
            }
            var blobItem = item as ObjectItem;
            if (blobItem != null)
            {
                if (blobItem.Object.Properties.StorageClass == S3StorageClass.Glacier)
                {
                    return false;
                }
                // When IsLive is set it decides the result; an object with IsLive false is refused
                // even if its storage class allows it.
                if (blobItem.Object.Properties.IsLive != null)
                {
                    return blobItem.Object.Properties.IsLive.Value;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same rules as CanCopy, with one addition: a read-only account blocks moving
        /// first. A null item skips the account check and falls through to false.
        /// </summary>
        public bool CanMove(ICloudItem item)
        {
            if ((item != null) && item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            if (item is FolderItem)
            {
                return true;
            }
            var blobItem = item as ObjectItem;
            if (blobItem != null)
            {
                if (blobItem.Object.Properties.StorageClass == S3StorageClass.Glacier)
                {
                    return false;
                }
                if (blobItem.Object.Properties.IsLive != null)
                {
                    return blobItem.Object.Properties.IsLive.Value;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike the other predicates, this one reads item.StorageAccount without a null check, so
        /// it needs a non-null item. A read-only account blocks deletion first. Mount items then
        /// follow their mount point's read-only flag, and accounts are refused. Buckets, folders
        /// and objects return true.
        /// </summary>
        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            var mountItem = item as IMountItem;
            if (mountItem != null)
            {
                return mountItem.GetMountPoint().IsReadOnly == false;
            }
            var accountItem = item as AccountItem;
            if (accountItem != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The order of checks matters. Objects are tested before mount items, so the Glacier and
        /// IsLive rules apply to them. Mount items follow their mount point. Buckets cannot be
        /// renamed. Accounts and folders return true; RenameAsync handles those cases.
        /// </summary>
        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            var objectItem = item as ObjectItem;
            if (objectItem != null)
            {
                var obj = objectItem.Object;
                if (obj.Properties.StorageClass == S3StorageClass.Glacier)
                {
                    return false;
                }
                if (obj.Properties.IsLive != null)
                {
                    return obj.Properties.IsLive.Value;
                }
                return true;
            }
            var mountItem = item as IMountItem;
            if (mountItem != null)
            {
                return mountItem.GetMountPoint().IsReadOnly == false;
            }
            var bucketItem = item as BucketItem;
            if (bucketItem != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns false only for items that are both containers and mount items. For example, a
        /// mounted folder gets no properties page, while a plain bucket, a folder or a mounted blob
        /// does.
        /// </summary>
        public bool CanShowProperties(ICloudItem item)
        {
            var container = item as ICloudContainerItem;
            return (container == null) || !(item is IMountItem);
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
        /// A null item passes every check and ends at the last line, so pasting with no target item
        /// returns true. Mount points are tested before mount items because a mount point carries
        /// its own IsReadOnly flag. A mount item must instead look up its mount point.
        /// </summary>
        public bool SupportsPaste(ICloudItem item)
        {
            if ((item != null) && item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            if (item is IMountPoint)
            {
                return ((IMountPoint)item).IsReadOnly == false;
            }
            if (item is IMountItem)
            {
                return ((IMountItem)item).GetMountPoint().IsReadOnly == false;
            }
            // Only the account level refuses paste, since objects live inside buckets.
            return !(item is AccountItem);
        }

        /// <summary>
        /// There is no read-only check here, matching CanCopy. Mount items can be copied only when
        /// they are not containers. Folders and live, non-Glacier objects qualify, and everything
        /// else does not.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem)
            {
                return !(item is ICloudContainerItem);
            }
            if (item is FolderItem)
            {
                return true;
            }
            var blobItem = item as ObjectItem;
            if (blobItem != null)
            {
                if (blobItem.Object.Properties.StorageClass == S3StorageClass.Glacier)
                {
                    return false;
                }

                if (blobItem.Object.Properties.IsLive != null)
                {
                    return blobItem.Object.Properties.IsLive.Value;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same as CanMove, except that mount items are allowed here and follow their mount point's
        /// read-only flag.
        /// </summary>
        public bool SupportsCut(ICloudItem item)
        {
            if ((item != null) && item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            if (item is IMountItem)
            {
                return ((IMountItem)item).GetMountPoint().IsReadOnly == false;
            }
            if (item is FolderItem)
            {
                return true;
            }
            var blobItem = item as ObjectItem;
            if (blobItem != null)
            {
                if (blobItem.Object.Properties.StorageClass == S3StorageClass.Glacier)
                {
                    return false;
                }

                if (blobItem.Object.Properties.IsLive != null)
                {
                    return blobItem.Object.Properties.IsLive.Value;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Buckets are the containers, so a new one can be created only when the account node
        /// itself is selected.
        /// </summary>
        public bool CanCreateNewContainer(ICloudItem item)
        {
            if ((item != null) && item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            return item is AccountItem;
        }

        /// <summary>
        /// Folders are prefixes inside a bucket, so they can be created under a bucket or an
        /// existing folder.
        /// </summary>
        public bool CanCreateNewFolder(ICloudItem item)
        {
            if ((item != null) && item.StorageAccount.IsReadOnly)
            {
                return false;
            }
            return (item is BucketItem) || (item is FolderItem);
        }

        /// <summary>
        /// Only objects get a signature: a presigned URL from the S3 object, using the given
        /// expiration. The state argument is not used. Every other item kind returns null.
        /// </summary>
        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (item is ObjectItem)
            {
                return ((ObjectItem)item).Object.GetPresignedUrl(expiration);
            }
            return null;
        }

        /// <summary>
        /// Builds an address for each item kind. Bucket, folder and object URIs are unescaped for
        /// display.
        /// </summary>
        public string GetUri(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (item is AccountItem)
            {
                return ((AccountItem)item).StorageAccount.AccountInfo.BaseUri.ToString();
            }
            if (item is BucketItem)
            {
                return Uri.UnescapeDataString(((BucketItem)item).Bucket.Uri);
            }
            if (item is FolderItem)
            {
                return Uri.UnescapeDataString(((FolderItem)item).Folder.Uri);
            }
            else if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;
                // Recurses on the mount point to get its URI, then appends the unescaped mount
                // path without its trailing slash. For example, mount point URI U and path
                // "docs/a/" give "U/docs/a".
                return String.Format("{0}/{1}", GetUri(mountItem.GetMountPoint()), Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
            }
            // Anything not matched above is cast to ObjectItem; an item of any other type throws
            // InvalidCastException here.
            return Uri.UnescapeDataString(((ObjectItem)item).Object.Uri);
        }

        /// <summary>
        /// Returns the path inside the bucket, without the bucket name; GetAbsolutePath is the
        /// variant that includes it. For example, a folder with prefix "photos/raw/" gives
        /// "photos/raw".
        /// </summary>
        public string GetPath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (item is AccountItem)
            {
                return Resources.Root;
            }
            if (item is BucketItem)
            {
                return ((BucketItem)item).Name;
            }
            if (item is FolderItem)
            {
                // Folder prefixes end with a delimiter slash, which is removed so folder paths
                // look like object paths.
                return ((FolderItem)item).Folder.Prefix.TrimEnd('/');
            }
            if (item is IMountItem)
            {
                return ((IMountItem)item).MountInfo.Path.TrimEnd('/');
            }
            return ((ObjectItem)item).Object.Path;
        }

        /// <summary>
        /// Objects without an explicit parent are resolved against their own parent, which yields
        /// the object's name relative to that folder. A mounted blob with no parent returns its
        /// mount name. Any other blob type fails the MountBlobItem cast.
        /// </summary>
        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            var objItem = item as ObjectItem;
            if (objItem != null)
            {
                var p = parent ?? objItem.GetParent();
                return objItem.GetRelativePath(p);
            }
            var mountItem = (MountBlobItem)item;
            if (parent == null)
            {
                return mountItem.MountInfo.Name;
            }
            return mountItem.GetRelativePath(parent);
        }

        /// <summary>
        /// Only S3 folders are handled; other folder implementations, such as mounted folders, get
        /// null.
        /// </summary>
        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            var folderItem = item as FolderItem;
            if (folderItem != null)
            {
                var p = parent ?? folderItem.GetParent();
                return folderItem.GetRelativePath(p);
            }
            return null;
        }

        /// <summary>
        /// Same mapping as GetPath, but folders and objects are prefixed with their bucket name.
        /// For example, the folder "photos/raw/" in bucket "media" gives "media/photos/raw". Mount
        /// items still return only their own trimmed path.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (item is AccountItem)
            {
                return Resources.Root;
            }
            if (item is BucketItem)
            {
                return ((BucketItem)item).Name;
            }
            if (item is FolderItem)
            {
                var folder = ((FolderItem)item).Folder;
                return String.Format("{0}/{1}", folder.Bucket.Name, folder.Prefix.TrimEnd('/'));
            }
            if (item is IMountItem)
            {
                return ((IMountItem)item).MountInfo.Path.TrimEnd('/');
            }
            var obj = ((ObjectItem)item).Object;
            return String.Format("{0}/{1}", obj.Bucket.Name, obj.Path);
        }

        /// <summary>
        /// A copy is a CopyMoveAsync run in Copy mode; the dialogs and progress are handled there.
        /// </summary>
        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return CopyMoveAsync(owner, items, target, StorageOperationType.Copy);
        }

        /// <summary>
        /// Deletes without a prompt or dialog. allowUndo is not used, and a null array does
        /// nothing.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items != null)
            {
                // Only blob items are taken; buckets, folders and accounts in the array are
                // skipped.
                var fileItems = items.OfType<ICloudBlobItem>().ToArray();
                // Runs up to TaskHelper.Dop deletions at once over the array indices, with no
                // cancellation token, so a started batch cannot be cancelled.
                await
                    ParallelHelper.ForEachAsync(Enumerable.Range(0, fileItems.Length), TaskHelper.Dop, async idx =>
                                                          {
                                                              var item = fileItems[idx];
                                                              // Each item is rechecked, so items on read-only
                                                              // accounts or mount points are skipped silently.
                                                              if (CanDelete(item))
                                                              {
                                                                  var obj = ((ObjectItem)item).Object;
                                                                  try
                                                                  {
                                                                      // An S3 error is logged and swallowed, so one failed
                                                                      // object does not stop the rest. The change
                                                                      // notification below is still sent for that item.
                                                                      await obj.DeleteAsync(false);
                                                                  }
                                                                  catch (AmazonS3Exception ex)
                                                                  {
                                                                      Log.Exception(ex);
                                                                  }
                                                                  // A placeholder object is not shown as a normal
                                                                  // item, so its parent's children are refreshed
                                                                  // instead of reporting a deleted item.
                                                                  if (obj.IsPlaceholder)
                                                                  {
                                                                      NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged,
                                                                                                       item.GetParent());
                                                                  }
                                                                  else
                                                                  {
                                                                      NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                                                  }
                                                              }
                                                          }, CancellationToken.None);
            }
        }

        /// <summary>
        /// Asks for confirmation, then shows a progress dialog and deletes the items one at a time
        /// off the UI thread. The array must hold at least one item, because items[0] gives both
        /// the prompt wording and the source path.
        /// </summary>
        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            string q;
            // Several items get one prompt with the count. A single item gets wording chosen by
            // kind, and anything that is not a bucket or folder uses the object wording.
            if (items.Length > 1)
            {
                q = String.Format(Resources.DeleteMultipleItems, items.Length);
            }
            else
            {
                var item = items[0];
                if (item is BucketItem)
                {
                    q = String.Format(Resources.DeleteBucket, item.Name);
                }
                else if (item is FolderItem)
                {
                    q = String.Format(Resources.DeleteFolder, item.Name);
                }
                else
                {
                    q = String.Format(Resources.DeleteObject, item.Name);
                }
            }
            // Any answer other than Yes returns before a dialog or token is created, so nothing is
            // deleted.
            if (TaskDialogMessageBox.Show(new Win32Window(owner), q, Resources.CloudXplorer, MessageBoxButtons.YesNo,
                                          MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // The dialog's source path is "account:absolute path" of the first item's parent,
            // resolved through the storage manager registered for that account's type.
            var source = items[0].GetParent();
            // The UI context is captured here, before Task.Run, so that the worker can post dialog
            // updates back to the UI thread later.
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog
                             {
                                 Action = OperationAction.Deleting,
                                 Mode = OperationMode.Run,
                                 DisplaysTargetPath = false,
                                 SourcePath =
                                     String.Format("{0}:{1}", source.StorageAccount.AccountInfo,
                                                   IoC.Resolve<IStorageManager>(source.StorageAccount.Type)
                                                      .GetAbsolutePath(source)),
                             };
            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));
            HandleRef handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();
            try
            {
                // The worker catches its own exceptions, so the outer catch handles only failures
                // that reach the await itself, such as a token canceled before the task starts.
                await Task.Run(async () =>
                                     {
                                         ICloudItem currentSource = null;
                                         try
                                         {
                                             // The deletions run one after another, with null
                                             // passed as the current source each time. The first
                                             // exception stops the loop and leaves the remaining
                                             // items in place.
                                             foreach (var item in items)
                                             {
                                                 await SilentDeleteItemAsync(currentSource, item).ConfigureAwait(false);
                                             }
                                             // Clearing the remaining time runs only after every
                                             // item has been deleted.
                                             dialog.RemainingTime = null;
                                         }
                                         catch (Exception ex)
                                         {
                                             if (ExceptionHelper.IsCanceled(ex))
                                             {
                                                 // On cancellation, a WmSetinfo message with zero
                                                 // parameters is dispatched to the dialog window on
                                                 // the UI thread, and no error is shown.
                                                 context.Post(o =>
                                                              HandleRef.ToIntPtr(handleRef)
                                                                       .DispatchMessageAscyn(OperationsProgressDialog.WmSetinfo,
                                                                                             IntPtr.Zero, IntPtr.Zero), null);
                                             }
                                             else
                                             {
                                                 // On other errors, the dialog's mode change and
                                                 // timer suspension are posted to the UI thread. The
                                                 // error box is then shown from the worker, with the
                                                 // dialog's handle as its owner.
                                                 context.Post(o =>
                                                              {
                                                                  dialog.Mode = OperationMode.ErrorsHalted;
                                                                  dialog.SuspendTimer();
                                                              }, null);
                                                 TaskDialogMessageBox.Show(dialog.Handle,
                                                                           ExceptionHelper.GetExceptionMessage(ex),
                                                                           Resources.CloudXplorer,
                                                                           MessageBoxButtons.OK, MessageBoxIcon.Error);
                                             }
                                         }
                                     }, token.Token);
            }
            catch (Exception ex)
            {
                if (!ExceptionHelper.IsCanceled(ex))
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer,
                                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs whether the delete succeeded, failed or was canceled: the token is disposed
                // and the dialog is closed and disposed.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Handles three cases. An account only changes its display name and returns true. A folder
        /// becomes a CopyMoveAsync run in Rename mode. An object is copied to the new key and then
        /// the original is deleted. The folder and object cases return false.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // An empty name is rejected as well as null, with ArgumentNullException in both cases.
            if (String.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }
            if (item is AccountItem)
            {
                ((AccountItem)item).StorageAccount.AccountInfo.DisplayName = newName;
                // Saving the account list runs on the thread pool so the UI thread is not blocked;
                // the rename is already applied in memory.
                await
                    Task.Run(() => IoC.Resolve<IAccountManager>().Save());
                return true;
            }
            if (item is FolderItem)
            {
                var f = ((FolderItem)item).Folder;
                // The new folder is placed beside the old one: under the parent folder, or at the
                // bucket root when there is no parent.
                var newFolder = f.Parent == null ? f.Bucket.GetFolderReference(newName) : f.Parent.GetFolderReference(newName);
                // The target folder is announced before the copy starts, so views can show it
                // while objects are moved into it.
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(newFolder));
                await CopyMoveAsync(owner, new[] { item }, new FolderItem(newFolder), StorageOperationType.Rename);
            }
            else
            {
                var obj = ((ObjectItem)item).Object;
                // The new key uses the same placement rule as folders: the parent folder if there
                // is one, otherwise the bucket root.
                var newObj = obj.Parent == null ? obj.Bucket.GetObjectReference(newName) : obj.Parent.GetObjectReference(newName);
                var source = item.GetParent();
                var context = SynchronizationContext.Current;
                // The dialog starts in Preflight mode for one item. Its total size is the object's
                // length, or 0 when the length is unknown.
                var dialog = new OperationsProgressDialog
                                 {
                                     Action = OperationAction.Renaming,
                                     Mode = OperationMode.Preflight,
                                     ShowsTimeRemaining = false,
                                     DisplaysTargetPath = false,
                                     SourcePath =
                                         String.Format("{0}:{1}", source.StorageAccount.AccountInfo,
                                                       IoC.Resolve<IStorageManager>(source.StorageAccount.Type)
                                                          .GetAbsolutePath(source)),
                                     TotalCount = 1,
                                     TotalSize = (ulong)obj.Properties.Length.GetValueOrDefault(),
                                 };
                dialog.ShowDialog(new Win32Window(owner));
                var token = new CancellationTokenSource();
                try
                {
                    await Task.Run(async () =>
                                         {
                                             // This flag makes the first progress report switch
                                             // the dialog's info once, by sending WmSetinfo with
                                             // wParam 1. Later reports only post progress values.
                                             bool infoReset = true;
                                             try
                                             {
                                                 await
                                                     obj.CopyAsync(newObj, CancellationToken.None, progress:
                                                                                                     new Progress<long>(
                                                                                                         v =>
                                                                                                             {
                                                                                                                 if (infoReset)
                                                                                                                 {
                                                                                                                     context.Post(
                                                                                                                         o =>
                                                                                                                         HandleRef
                                                                                                                             .
                                                                                                                             ToIntPtr(
                                                                                                                                 dialog
                                                                                                                                     .
                                                                                                                                     HandleRef)
                                                                                                                             .
                                                                                                                             DispatchMessageAscyn(
                                                                                                                                 OperationsProgressDialog
                                                                                                                                     .
                                                                                                                                     WmSetinfo,
                                                                                                                                 new IntPtr
                                                                                                                                     (1),
                                                                                                                                 IntPtr
                                                                                                                                     .
                                                                                                                                     Zero),
                                                                                                                         null);
                                                                                                                     infoReset =
                                                                                                                         false;
                                                                                                                 }
                                                                                                                 // The byte count is copied into a local before
                                                                                                                 // posting, so the UI-thread callback reads a fixed
                                                                                                                 // value.
                                                                                                                 var value =
                                                                                                                     (ulong)
                                                                                                                     v;
                                                                                                                 context.Post(
                                                                                                                     val =>
                                                                                                                     dialog
                                                                                                                         .
                                                                                                                         OnProgressChanged
                                                                                                                         (value),
                                                                                                                     value);
                                                                                                             }));
                                                 // The original is deleted only after the copy
                                                 // succeeds. If the copy throws, the old object stays
                                                 // and nothing below runs. If this delete throws, the
                                                 // new copy remains and Assign is skipped.
                                                 await obj.DeleteAsync(false);
                                                 // The existing object takes on the new object's
                                                 // identity, so the same item instance now shows the
                                                 // new name. ItemChanged is therefore raised rather
                                                 // than delete and create events.
                                                 obj.Assign(newObj);
                                                 NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, item);
                                                 dialog.RemainingTime = null;
                                             }
                                             catch (Exception ex)
                                             {
                                                 // Cancellation and errors are handled as in
                                                 // DeleteAsync: the dialog is reset, or it is halted
                                                 // and the message is shown with the dialog as owner.
                                                 if (ExceptionHelper.IsCanceled(ex))
                                                 {
                                                     context.Post(o =>
                                                                  HandleRef.ToIntPtr(dialog.HandleRef).
                                                                            DispatchMessageAscyn(
                                                                                OperationsProgressDialog.WmSetinfo,
                                                                                IntPtr.Zero, IntPtr.Zero), null);
                                                 }
                                                 else
                                                 {
                                                     context.Post(o =>
                                                                  {
                                                                      dialog.Mode = OperationMode.ErrorsHalted;
                                                                      dialog.SuspendTimer();
                                                                  }, null);
                                                     TaskDialogMessageBox.Show(dialog.Handle,
                                                                               ExceptionHelper.GetExceptionMessage(ex),
                                                                               Resources.CloudXplorer,
                                                                               MessageBoxButtons.OK,
                                                                               MessageBoxIcon.Error);
                                                 }
                                             }

                                         }, token.Token);
                }
                catch (Exception ex)
                {
                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        dialog.Mode = OperationMode.ErrorsHalted;
                        dialog.SuspendTimer();
                        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex),
                                                  Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    // Disposes the token and closes and disposes the dialog, whatever the outcome.
                    token.Dispose();
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
            return false;
        }

        /// <summary>
        /// A single local path is uploaded into the parent of targetBlob. targetBlob is passed as
        /// the upload state, and the caller's state argument is not used.
        /// </summary>
        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob,
                                    UploadBehavior behavior, object state)
        {
            // An empty path is rejected as well as null, with ArgumentNullException in both cases.
            if (String.IsNullOrEmpty(item))
            {
                throw new ArgumentNullException("item");
            }
            if (targetBlob == null)
            {
                throw new ArgumentNullException("targetBlob");
            }
            return UploadAsync(owner, new[] { item }, targetBlob.GetParent(), behavior, targetBlob);
        }

        #endregion
    }
}
