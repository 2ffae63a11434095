/*
 * Implements the Azure Files storage manager, exported through MEF as an IStorageManager tagged
 * with the AzureFiles account type, with a new instance per import. The Can and Supports methods
 * turn item kind, account read-only state and mount-point read-only state into yes or no answers
 * for the UI. Path and URI helpers format share, folder, file and mount items, and pass items from
 * other account types to the manager resolved for that type. Copy, move, rename, delete and upload
 * share one shape: capture the UI synchronization context, show a progress dialog, run an
 * operation object on the thread pool, raise change notifications, and report any non-cancel error
 * in a message box owned by the dialog. Every path then disposes the token and closes the dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AzureFiles)]
    public partial class StorageManager : IStorageManager
    {
        /// <summary>
        /// Name of the standard shell clipboard format that tells a drop target whether the source
        /// prefers a copy or a move.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        public bool CanCopy(ICloudItem item)
        {
            // A null item fails both type tests, so CanCopy returns false for null without
            // throwing.
            return item is FolderItem || item is FileItem;
        }

        public bool CanMove(ICloudItem item)
        {
            // Unlike CanDelete, a null item is tolerated here and simply fails the type test
            // below.
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is FolderItem || item is FileItem;
        }

        public bool CanDelete(ICloudItem item)
        {
            // The item must not be null; StorageAccount is read before any type test.
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // A mount item takes its writability from its mount point, not only from the account,
            // so a read-only mount blocks deletes even on a writable account.
            if (item is Common.Mount.IMountItem)
            {
                return !((Common.Mount.IMountItem)item).GetMountPoint().IsReadOnly;
            }

            // Accounts can never be deleted here; shares, folders and files can when the checks
            // above pass.
            return !(item is AccountItem);
        }

        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is Common.Mount.IMountItem)
            {
                return !((Common.Mount.IMountItem)item).GetMountPoint().IsReadOnly;
            }

            // Shares cannot be renamed, but accounts can, because RenameAsync handles an account
            // by changing its display name.
            return !(item is ShareItem);
        }

        public bool CanShowProperties(ICloudItem item)
        {
            // Returns false only for an item that is both a mount item and a container item; every
            // other item, including null, gets true.
            return !(item is Common.Mount.IMountItem) || !(item is ICloudContainerItem);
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

            // The mount point test comes before the mount item test, so a mount point answers from
            // its own read-only flag.
            if (item is Common.Mount.IMountPoint)
            {
                return !((Common.Mount.IMountPoint)item).IsReadOnly;
            }

            if (item is Common.Mount.IMountItem)
            {
                return !((Common.Mount.IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return !(item is AccountItem);
        }

        public bool SupportsCopy(ICloudItem item)
        {
            // Unlike CanCopy, mount items are accepted here as long as they are not containers. No
            // read-only check is made, because copying leaves the source unchanged.
            if (item is Common.Mount.IMountItem)
            {
                return !(item is ICloudContainerItem);
            }

            return item is FolderItem || item is FileItem;
        }

        public bool SupportsCut(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is Common.Mount.IMountItem)
            {
                return !((Common.Mount.IMountItem)item).GetMountPoint().IsReadOnly;
            }

            return item is FolderItem || item is FileItem;
        }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // New containers, meaning shares, can only be created directly under an account.
            return item is AccountItem;
        }

        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            // Folders can be created at a share's root or inside another folder.
            return item is ShareItem || item is FolderItem;
        }

        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Only files produce a signature, built from the optional expiration. Every other item
            // kind yields null.
            if (item is FileItem)
            {
                return ((FileItem)item).File.GetSignature(expiration);
            }

            return null;
        }

        public string GetUri(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item is AccountItem)
            {
                // Accounts return their base URI as is. The shares, folders and files below return
                // their URIs with percent-escapes decoded for display.
                return ((AccountItem)item).StorageAccount.AccountInfo.BaseUri.ToString();
            }

            if (item is ShareItem)
            {
                return Uri.UnescapeDataString(((ShareItem)item).Share.Uri);
            }

            if (item is FolderItem)
            {
                return Uri.UnescapeDataString(((FolderItem)item).Folder.Uri);
            }

            // A mount item's URI is built recursively: its mount point's URI, a slash, then the
            // mount path with the trailing slash removed.
            if (item is Common.Mount.IMountItem)
            {
                Common.Mount.IMountItem mountItem = (Common.Mount.IMountItem)item;
                return string.Format(
                    "{0}/{1}",
                    GetUri(mountItem.GetMountPoint()),
                    Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
            }

            // Any item that reaches this line is treated as a FileItem; the cast throws for other
            // kinds.
            return Uri.UnescapeDataString(((FileItem)item).File.Uri);
        }

        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            if (item is FileItem)
            {
                // With no parent given, the path is taken relative to the file's own parent.
                return ((FileItem)item).GetRelativePath(parent ?? item.GetParent());
            }
            
            // Non-file blobs are expected to be mount blob items; any other type makes this cast
            // throw.
            var blob = (Mount.MountBlobItem)item;

            if (parent == null)
            {
                // With no parent, a mount blob is identified by its mount name alone.
                return blob.MountInfo.Name;
            }

            return ((Mount.MountBlobItem)item).GetRelativePath(parent);
        }

        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            if (item is FolderItem)
            {
                return ((FolderItem)item).GetRelativePath(parent ?? item.GetParent());
            }

            // Only Azure folder items have a relative path; other folder kinds yield null.
            return null;
        }

        public string GetPath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Items from other account types are handed to the manager registered for that type,
            // so callers can use one manager for mixed items.
            if (item.StorageAccount.Type != StorageAccountType.AzureFiles)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);
            }

            if (item is AccountItem)
            {
                return Properties.Resources.Root;
            }

            if (item is ShareItem)
            {
                return ((ShareItem)item).Name;
            }

            if (item is FolderItem)
            {
                // Folder names are stored with a trailing slash, which is trimmed. For example,
                // "reports/" becomes "reports".
                return ((FolderItem)item).Folder.Properties.Name.TrimEnd('/');
            }

            if (item is Common.Mount.IMountItem)
            {
                return ((Common.Mount.IMountItem)item).MountInfo.Path.TrimEnd('/');
            }

            return ((FileItem)item).File.Path;
        }

        /// <summary>
        /// Same as GetPath, except that folders and files are prefixed with their share name.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.StorageAccount.Type != StorageAccountType.AzureFiles)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetAbsolutePath(item);
            }

            if (item is AccountItem)
            {
                return Properties.Resources.Root;
            }

            if (item is ShareItem)
            {
                return ((ShareItem)item).Name;
            }

            if (item is FolderItem)
            {
                // For example, share "docs" and folder name "reports/" give "docs/reports".
                Infrastructure.Folder folder = ((FolderItem)item).Folder;
                return string.Format(
                    "{0}/{1}",
                    folder.Share.Name,
                    folder.Properties.Name.TrimEnd('/'));
            }

            if (item is Common.Mount.IMountItem)
            {
                return ((Common.Mount.IMountItem)item).MountInfo.Path.TrimEnd('/');
            }

            Infrastructure.File file = ((FileItem)item).File;
            return string.Format(
                "{0}/{1}",
                file.Share.Name,
                file.Path);
        }

        /// <summary>
        /// A copy only runs the shared copy/move routine with the Copy operation type.
        /// </summary>
        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return CopyMoveAsync(owner, items, target, StorageOperationType.Copy);
        }

        /// <summary>
        /// The items array must be non-empty, because the first item decides the source and whether
        /// the copy crosses accounts.
        /// </summary>
        private async Task CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, StorageOperationType operationType)
        {
            // For a rename the item itself is shown as the source; for copy and move the source is
            // the first item's parent folder.
            ICloudItem source = 
                operationType == StorageOperationType.Rename ?
                items[0] :
                items[0].GetParent();

            // This is true when the target belongs to a different storage account than the first
            // item; the flag is passed on to the copy operation.
            bool crossAccount = !target.StorageAccount.Equals(items[0].StorageAccount);

            var dialog = new Common.UI.OperationsProgressDialog
            {
                Mode = Common.Interop.OperationMode.Preflight
            };

            // Both paths are shown as "account:absolute path", each resolved through the manager
            // for its own account type.
            dialog.TargetPath =
                string.Format(
                    "{0}:{1}",
                    target.StorageAccount.AccountInfo,
                    IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target));

            dialog.SourcePath =
                string.Format(
                    "{0}:{1}",
                    source.StorageAccount.AccountInfo,
                    IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source));

            switch (operationType)
            {
                case StorageOperationType.Copy:
                    dialog.Action = Common.Interop.OperationAction.Copying;
                    break;

                case StorageOperationType.Move:
                    dialog.Action = Common.Interop.OperationAction.Moving;
                    break;

                case StorageOperationType.Rename:
                    dialog.Action = Common.Interop.OperationAction.Renaming;
                    break;
            }

            // The timer is reset before the dialog is shown, so elapsed-time estimates start when
            // the preflight phase begins.
            dialog.ResetTimer();

            dialog.ShowDialog(
                new Common.Win32Window(owner));

            var token = new CancellationTokenSource();

            // Captured on the calling thread, because inside Task.Run the current context would be
            // the thread pool's instead; the operation receives it for work that must return to
            // the UI thread.
            SynchronizationContext context = SynchronizationContext.Current;

            try
            {
                // The token is given both to Task.Run and to the operation, so cancelling from the
                // dialog can stop the work before it starts or while it runs.
                await Task.Run(
                    async () =>
                    {
                        await new CopyOperation
                        {
                            source = source, owner = owner, items = items, token = token, context = context,
                            dialog = dialog, operationType = operationType, target = target, crossAccount = crossAccount
                        }.RunAsync();

                        // Refreshes views of the target once the operation has finished.
                        Common.Infrastructure.NotificationManager.ChangeNotify(
                            target is FolderItem ? Common.Infrastructure.NotificationEvent.ItemCreated : Common.Infrastructure.NotificationEvent.ItemCreated,
                            target);

                        // After a rename, the old name must disappear from views, so a reference
                        // to the old name is rebuilt and reported as deleted.
                        if (operationType == StorageOperationType.Rename)
                        {
                            ICloudItem deletedItem;

                            if (items[0] is FolderItem)
                            {
                                // Folders are looked up by name from the share, not from a parent
                                // folder.
                                deletedItem = new FolderItem(((FolderItem)items[0]).Folder.Share.GetFolderReference(items[0].Name));
                            }
                            else if (items[0] is FileItem)
                            {
                                Infrastructure.File file = ((FileItem)items[0]).File;

                                // Files sitting directly in the share have no parent, so the
                                // reference comes from the share. Otherwise it comes from the
                                // parent folder.
                                deletedItem =
                                    file.Parent == null ?
                                    new FileItem(file.Share.GetFileReference(file.Name)) :
                                    new FileItem(file.Parent.GetFileReference(file.Name));
                            }
                            else
                            {
                                deletedItem = null;
                            }

                            if (deletedItem != null)
                            {
                                Common.Infrastructure.NotificationManager.ChangeNotify(
                                    deletedItem is FolderItem ? Common.Infrastructure.NotificationEvent.ItemDeleted : Common.Infrastructure.NotificationEvent.ItemDeleted,
                                    deletedItem);
                            }
                        }
                    },
                    token.Token);
            }
            catch (Exception ex)
            {
                // Cancellation ends the operation quietly. Any other error halts the dialog, stops
                // its timer and shows the message in a box owned by the dialog.
                if (!Helpers.ExceptionHelper.IsCanceled(ex))
                {
                    dialog.Mode = Common.Interop.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    Common.TaskDialogMessageBox.Show(
                        dialog.Handle,
                        Helpers.ExceptionHelper.GetExceptionMessage(ex),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs on success, cancel and error alike, so the token is released and the
                // progress window always closes.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Deletes without a dialog or confirmation. A null array does nothing.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items != null)
            {
                // Files are deleted first, in parallel up to TaskHelper.Dop at once.
                var fileItems = items.OfType<ICloudBlobItem>().ToArray();

                await 
                    Common.ParallelHelper.ForEachAsync(
                        Enumerable.Range(0, fileItems.Length),
                        Common.TaskHelper.Dop,
                        async idx =>
                        {
                            ICloudBlobItem item = fileItems[idx];

                            // Items that fail CanDelete, such as those on read-only accounts or
                            // mounts, are skipped without any message.
                            if (CanDelete(item))
                            {
                                Infrastructure.File file = ((FileItem)item).File;

                                try
                                {
                                    // A failing file delete is only logged. It does not stop the
                                    // other deletes and is not reported to the caller.
                                    await file.DeleteAsync();

                                    Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemDeleted, item);
                                }
                                catch (System.Exception ex)
                                {
                                    Common.Logging.Log.Exception(ex);
                                }
                            }
                        },
                        CancellationToken.None);

                // Folders are deleted one by one after the files, in descending prefix order. A
                // prefix sorts before its own extensions, so "a/b" is deleted before "a".
                var folders =
                    items
                    .OfType<ICloudFolderItem>()
                    .OrderByDescending(x => x.Prefix)
                    .ToArray();

                foreach (ICloudFolderItem folderItem in folders)
                {
                    if (CanDelete(folderItem))
                    {
                        // Unlike file deletes, a folder delete failure is not caught here and ends
                        // the loop.
                        await ((FolderItem)folderItem).Folder.DeleteAsync();

                        Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemDeleted, folderItem);
                    }
                }
            }
        }

        public async Task DeleteAsync(
            HandleRef owner, 
            ICloudItem[] items,
            bool allowUndo,
            bool includeHidden)
        {
            string query;

            // For example, three selected items produce the multiple-items text formatted with 3.
            // A single item gets share, folder or file wording by its type, and the array must not
            // be empty.
            if (items.Length > 1)
            {
                query = string.Format(Properties.Resources.DeleteMultipleItems, items.Length);
            }
            else
            {
                ICloudItem item = items[0];

                if (item is ShareItem)
                {
                    query = string.Format(Properties.Resources.DeleteShare, item.Name);
                }
                else if (item is FolderItem)
                {
                    query = string.Format(Properties.Resources.DeleteFolder, item.Name);
                }
                else
                {
                    query = string.Format(Properties.Resources.DeleteFile, item.Name);
                }
            }

            // The first item's parent supplies the source path shown in the dialog.
            ICloudItem source = items[0].GetParent();

            SynchronizationContext context = SynchronizationContext.Current;

            var dialog = new Common.UI.OperationsProgressDialog
            {
                Action = Common.Interop.OperationAction.Deleting,
                Mode = Common.Interop.OperationMode.Preflight,
                DisplaysTargetPath = false,
                SourcePath = 
                    string.Format(
                        "{0}:{1}",
                        source.StorageAccount.AccountInfo,
                        source is AccountItem ? Properties.Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
            };

            dialog.ResetTimer();

            dialog.ShowDialog(
                new Common.Win32Window(owner));

            // The dialog's handle, read after it is shown, is given to DeleteOperation together
            // with the query text.
            var handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(
                    async () =>
                    {
                        await new DeleteOperation
                        {
                            context = context, dialog = dialog, query = query, token = token, handleRef = handleRef,
                            items = items, source = source, manager = this
                        }.RunAsync();

                        // Each item is reported as deleted only after the whole operation
                        // completes; if the operation throws, no notifications are sent.
                        foreach (ICloudItem item in items)
                        {
                            if (item is ShareItem)
                            {
                                Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemDeleted, item);
                            }
                            else
                            {
                                Common.Infrastructure.NotificationManager.ChangeNotify(item is FolderItem ? Common.Infrastructure.NotificationEvent.ItemDeleted : Common.Infrastructure.NotificationEvent.ItemDeleted, item);
                            }
                        }
                    },
                    token.Token);
            }
            catch (Exception ex)
            {
                // Same error handling as CopyMoveAsync: cancellation stays silent, other failures
                // halt the dialog and are shown in a message box.
                if (!Helpers.ExceptionHelper.IsCanceled(ex))
                {
                    dialog.Mode = Common.Interop.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    Common.TaskDialogMessageBox.Show(
                        dialog.Handle,
                        Helpers.ExceptionHelper.GetExceptionMessage(ex),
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
        /// Returns true only for an account rename. Folder and file renames return false even when
        /// they succeed, and their errors are reported in a message box instead of being thrown.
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
            // pool thread; no storage call is made.
            if (item is AccountItem)
            {
                ((AccountItem)item).StorageAccount.AccountInfo.DisplayName = newName;
                await Task.Run(
                    () =>
                    {
                        IoC.Resolve<Common.Infrastructure.IAccountManager>().Save();
                    });

                return true;
            }
            
            if (item is FolderItem)
            {
                Infrastructure.Folder folder = ((FolderItem)item).Folder;

                // The new folder sits next to the old one: under its parent folder, or at the
                // share root when there is no parent.
                Infrastructure.Folder targetFolder =
                    folder.Parent == null ?
                    folder.Share.GetFolderReference(newName) :
                    folder.Parent.GetFolderReference(newName);

                // The new folder is announced before the copy starts, so views can show it while
                // it is being filled.
                Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemCreated, new FolderItem(targetFolder));

                // The folder rename runs as a copy/move of the single folder into the new folder
                // reference, using the Rename operation type.
                await CopyMoveAsync(owner, new ICloudItem[]{ item }, new FolderItem(targetFolder), StorageOperationType.Rename);
            }
            else
            {
                Infrastructure.File file = ((FileItem)item).File;

                // The new file reference is built in the same folder, or at the share root when
                // the file has no parent.
                Infrastructure.File newFile =
                    file.Parent == null ?
                    file.Share.GetFileReference(newName) :
                    file.Parent.GetFileReference(newName);

                ICloudItem source = item.GetParent();

                SynchronizationContext context = SynchronizationContext.Current;

                // The dialog starts directly in Run mode for a single file, with the file's length
                // as the total size, and shows no time-remaining estimate.
                var dialog = new Common.UI.OperationsProgressDialog
                {
                    Action = Common.Interop.OperationAction.Renaming,
                    Mode = Common.Interop.OperationMode.Run,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath =
                        string.Format(
                            "{0}:{1}",
                            source.StorageAccount.AccountInfo,
                            IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                    TotalCount = 1,
                    TotalSize = (ulong)file.Properties.Length
                };

                dialog.ShowDialog(
                    new Common.Win32Window(owner));

                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(
                        async () =>
                        {
                            // A file rename is a copy to the new name followed by deleting the
                            // original, so both names exist for a short time.
                            await file.CopyAsync(newFile, true);

                            Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemCreated, new FileItem(newFile));

                            // The original is deleted only when the item's account type is
                            // AzureFiles; the deleted notification is raised either way.
                            if (item.StorageAccount.Type == StorageAccountType.AzureFiles)
                            {
                                await Task.Run(() => file.DeleteAsync());
                            }

                            Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemDeleted, item);
                        },
                        token.Token);
                }
                catch (Exception ex)
                {
                    if (!Helpers.ExceptionHelper.IsCanceled(ex))
                    {
                        dialog.Mode = Common.Interop.OperationMode.ErrorsHalted;
                        dialog.SuspendTimer();

                        Common.TaskDialogMessageBox.Show(
                            dialog.Handle,
                            Helpers.ExceptionHelper.GetExceptionMessage(ex),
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

            return false;
        }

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

            // Passes one local path to the UploadAsync overload that takes path strings, with the
            // target blob's parent as the destination and the target blob itself passed last.
            return UploadAsync(owner, new string[] { item }, targetBlob.GetParent(), behavior, targetBlob);
        }

        public async Task UploadAsync(
            HandleRef owner, 
            IDataObject dataObj,
            Common.DragDrop.FileDescriptor[] items,
            ICloudItem target)
        {
            // The upload operation is always started with forced overwrite turned off.
            bool forceOverwrite = false;

            // The Windows Forms data object must also implement the COM IDataObject interface, or
            // this cast throws.
            System.Runtime.InteropServices.ComTypes.IDataObject comDataObj = (System.Runtime.InteropServices.ComTypes.IDataObject)dataObj;
            SynchronizationContext context = SynchronizationContext.Current;

            // The drag-drop source is read from the data object and shown in the dialog, and is
            // also given to the upload operation.
            var source = Common.DragDrop.DragDropHelper.GetOperationSource(comDataObj);

            var dialog = new Common.UI.OperationsProgressDialog
            {
                Action = Common.Interop.OperationAction.Uploading,
                Mode = Common.Interop.OperationMode.Preflight,
                TargetPath =
                    string.Format(
                        "{0}:{1}",
                        target.StorageAccount.AccountInfo,
                        IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                    Item = source
            };

            dialog.ResetTimer();

            dialog.ShowDialog(
                new Common.Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(
                    async () =>
                    {
                        await new DataObjectUploadOperation
                        {
                            dialog = dialog, token = token, items = items, target = target, context = context,
                            source = source, manager = this, comDataObj = comDataObj, forceOverwrite = forceOverwrite
                        }.RunAsync();

                        // After the upload, only the target is reported as changed, not each
                        // uploaded item.
                        Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemCreated, target);
                    },
                    token.Token);
            }
            catch (Exception ex)
            {
                // Unlike the other operations, this one tells cancellation apart by the token's
                // state, not by the exception's type.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = Common.Interop.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();

                    Common.TaskDialogMessageBox.Show(
                        dialog.Handle,
                        Helpers.ExceptionHelper.GetExceptionMessage(ex),
                        Properties.Resources.CloudXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                }
            }
            finally
            {
                // If the data object supports shell asynchronous drag-and-drop, the source is told
                // the operation ended with a success result and a copy effect, whether the upload
                // succeeded or not.
                Common.NativeInterfaces.IAsyncOperation async = Common.DragDrop.DragDropHelper.GetAsync(dataObj);
                if (async != null)
                {
                    async.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                }

                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }
    }
}
