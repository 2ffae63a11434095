/*
 * Implements the storage-manager contract for cloud-drive accounts. Capability queries decide
 * which UI actions are offered. Path helpers build display, absolute and relative names. The long
 * operations (copy/move, delete, two kinds of upload, download) all share one shape: show an
 * OperationsProgressDialog in preflight mode, do the work inside Task.Run, and push every dialog
 * update and prompt back to the caller's thread with SynchronizationContext.Send. Items are fanned
 * out through ParallelHelper.ForEachAsync, and a CancellationTokenSource carries the user's cancel
 * to every worker. Overwrite, skip and resume answers given "to all" are kept in locals that every
 * parallel worker reads, and each operation closes and disposes its dialog and token in a finally
 * block.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Helpers;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using System.Threading;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.CloudDrive.UI;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Logging;
using System.Runtime.InteropServices;
using File = TalraRo.CloudXplorer.CloudDrive.Infrastructure.File;
using OS = TalraRo.CloudXplorer.Common.Interop;
using System.Text;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.CloudDrive.Mount;
using System.Security.Cryptography;

namespace TalraRo.CloudXplorer.CloudDrive
{
    /// <summary>
    /// MEF exports one shared instance of this class as IStorageManager, tagged with the CloudDrive
    /// account type in its metadata; the rest of this class reaches other account types through
    /// IoC.Resolve&lt;IStorageManager&gt;(type).
    /// </summary>
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("AccountType", StorageAccountType.CloudDrive)]
    public class StorageManager : IStorageManager
    {
        /// <summary>
        /// The shell's registered clipboard format for the effect the drag source prefers; Drag
        /// writes DragDropEffects.Move into it as a 4-byte integer.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        /// <summary>
        /// Private format that Drag fills with the same 4-byte Move value as the preferred effect.
        /// </summary>
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        /// <summary>
        /// Marker format: Drag adds it for mount items or copy-only drags, and GetDragDropEffects
        /// refuses any drop of data that carries it.
        /// </summary>
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        #region IStorageManager

        /// <summary>
        /// Returns false for every item; CopyAsync and DropAsync do not consult this check, so
        /// copies still happen through paste and drag/drop.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            return false; // Cannot copy or duplicate directly
        }

        /// <summary>
        /// A null item skips the read-only test and then fails both type checks, because `is` is
        /// false for null, so the result is false.
        /// </summary>
        public bool CanMove(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is FileItem || item is FolderItem;
        }

        /// <summary>
        /// Reads item.StorageAccount without a null check, so a null item throws
        /// NullReferenceException. The order of the tests matters: a read-only account refuses
        /// everything, then mount items follow their mount point's read-only flag, then account
        /// items are refused. SilentDeleteAsync uses this method as its filter.
        /// </summary>
        public bool CanDelete(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountItem)
                return !((IMountItem)item).GetMountPoint().IsReadOnly;

            if (item is AccountItem)
                return false;

            return !(item is AccountItem);
        }

        /// <summary>
        /// Same order as CanDelete: account read-only first, then the mount point's flag for mount
        /// items, and account items are refused. RenameAsync still has its own branch that renames
        /// an account's display name.
        /// </summary>
        public bool CanRename(ICloudItem item)
        {
            if (item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountItem)
                return !((IMountItem)item).GetMountPoint().IsReadOnly;

            return !(item is AccountItem);
        }

        /// <summary>
        /// False only for an item that is both a mount item and a container item; every other item,
        /// including null, passes. ShowProperties requires all selected items to pass.
        /// </summary>
        public bool CanShowProperties(ICloudItem item)
        {
            return !(item is IMountItem) || !(item is ICloudContainerItem);
        }

        /// <summary>
        /// Matches GetSignature, which returns null for every item.
        /// </summary>
        public bool SupportsSignatures()
        {
            return false;
        }

        /// <summary>
        /// Matches CanCreateNewContainer returning false and CreateNewContainer doing nothing.
        /// </summary>
        public bool SupportsContainers()
        {
            return false;
        }

        /// <summary>
        /// Worked case: a null item passes the read-only test, is not a mount point, and `!(null is
        /// IMountItem)` is true, so pasting at a null target reports true. A mount point itself
        /// uses its own IsReadOnly flag; items inside a mount use their mount point's flag.
        /// </summary>
        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountPoint)
                return !((IMountPoint)item).IsReadOnly;

            return !(item is IMountItem) || !((IMountItem)item).GetMountPoint().IsReadOnly;
        }

        /// <summary>
        /// Unlike SupportsCut there is no read-only test here. Mount items qualify unless they are
        /// containers; other items qualify only as plain files or folders.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem)
                return !(item is ICloudContainerItem);

            return item is FileItem || item is FolderItem;
        }

        /// <summary>
        /// Same rule as CanMove, except that mount items are allowed whenever their mount point is
        /// writable.
        /// </summary>
        public bool SupportsCut(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            if (item is IMountItem)
                return !((IMountItem)item).GetMountPoint().IsReadOnly;

            return item is FileItem || item is FolderItem;
        }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            return false;
        }

        /// <summary>
        /// Folders can only be created at the account root or inside a folder; a null item returns
        /// false.
        /// </summary>
        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
                return false;

            return item is AccountItem || item is FolderItem;
        }

        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            return null;
        }

        /// <summary>
        /// Builds display URI text. Accounts give their base URI; folders and files give their
        /// stored Uri unescaped. Mount items recurse on their mount point and then append the
        /// unescaped mount path without its trailing slash. For example, if the mount point gives
        /// "X" and MountInfo.Path is "docs%20a/", the result is "X/docs a". Any other item type
        /// reaches the FileItem cast at the end and throws InvalidCastException.
        /// </summary>
        public string GetUri(ICloudItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            if (item is AccountItem)
                return ((AccountItem)item).StorageAccount.AccountInfo.BaseUri.ToString();

            if (item is FolderItem)
                return Uri.UnescapeDataString(((FolderItem)item).Folder.Uri);

            if (item is IMountItem)
            {
                var mate = (IMountItem)item;
                return $"{this.GetUri(mate.GetMountPoint())}/{Uri.UnescapeDataString(mate.MountInfo.Path.TrimEnd('/'))}";
            }

            return Uri.UnescapeDataString(((FileItem)item).File.Uri);
        }

        /// <summary>
        /// A FileItem with no parent given is made relative to its own parent. Every other item is
        /// cast to MountBlobItem, so other types throw InvalidCastException; a mount blob with no
        /// parent returns just its mount name.
        /// </summary>
        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            if (item is FileItem)
            {
                return ((FileItem)item).GetRelativePath(parent ?? item.GetParent());
            }
            else
            {
                var mate = (MountBlobItem)item;
                if (parent == null)
                    return mate.MountInfo.Name;

                return mate.GetRelativePath(parent);
            }
            
        }

        /// <summary>
        /// Only FolderItem has a relative path here; mount folders and any other folder type return
        /// null.
        /// </summary>
        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            if (item is FolderItem)
                return ((FolderItem)item).GetRelativePath(parent ?? item.GetParent());
            else
                return null;

        }

        /// <summary>
        /// Items of another account type are forwarded to that type's storage manager. Here
        /// accounts map to the Root resource text, folders to their name and mount items to their
        /// mount path, both without a trailing '/', and files to File.Path. Any other type throws
        /// at the final FileItem cast.
        /// </summary>
        public string GetPath(ICloudItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            if (item.StorageAccount.Type != StorageAccountType.CloudDrive)
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);

            if (item is AccountItem)
                return Properties.Resources.Root;

            if (item is FolderItem)
                return ((FolderItem)item).Folder.Properties.Name.TrimEnd('/');

            if (item is IMountItem)
                return ((IMountItem)item).MountInfo.Path.TrimEnd('/');

            return ((FileItem)item).File.Path;
        }

        /// <summary>
        /// Same dispatch as GetPath except that files return File.Properties.Name instead of
        /// File.Path; the progress dialogs use it to build their "account:path" labels.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            if (item.StorageAccount.Type != StorageAccountType.CloudDrive)
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetAbsolutePath(item);

            if (item is AccountItem)
                return Properties.Resources.Root;

            if (item is FolderItem)
                return ((FolderItem)item).Folder.Properties.Name.TrimEnd('/');

            if (item is IMountItem)
                return ((IMountItem)item).MountInfo.Path.TrimEnd('/');

            return ((FileItem)item).File.Properties.Name;
        }

        /// <summary>
        /// Delegates to CopyMoveAsync in copy mode; DropAsync reaches the same method in either
        /// mode.
        /// </summary>
        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            return CopyMoveAsync(owner, items, target, StorageOperationType.Copy);
        }

        /// <summary>
        /// All items are taken to share the parent of the first one, which becomes the source used
        /// for relative names, dialog labels and the same-folder copy suffix. Each top-level item
        /// is copied or moved as one remote call, and folders carry their contents with them.
        /// Conflicts (HTTP 409) pause for an overwrite or skip prompt, and other failures either
        /// ask whether to continue or, for a single item, show the error. Only a 409 is retried,
        /// with failIfExists turned off.
        /// </summary>
        private async Task CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, StorageOperationType operationType)
        {
            // An empty items array throws IndexOutOfRangeException here, before any dialog is
            // shown.
            ICloudItem source = items[0].GetParent();
            OperationsProgressDialog dialog = new OperationsProgressDialog()
            {
                Mode = OS.OperationMode.Preflight,
                TargetPath = $"{target.StorageAccount.AccountInfo}:{IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)}",
                SourcePath = $"{source.StorageAccount.AccountInfo}:{IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)}"
            };

            // Only the dialog's caption verb depends on the mode; the actual copy or move is
            // chosen per item further down.
            switch (operationType)
            {
                case StorageOperationType.Copy:
                    dialog.Action = OS.OperationAction.Copying;
                    break;

                case StorageOperationType.Move:
                    dialog.Action = OS.OperationAction.Moving;
                    break;
            }

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // The property is read only for its side effect, the same one described at the
            // HandleRef read in DownloadAsync; the value itself is discarded.
            _ = dialog.HandleRef;
            var token = new CancellationTokenSource();
            // Captured on the calling thread. Every dialog update from the worker goes through
            // context.Send without a null check, so this method must be called from a thread that
            // has a SynchronizationContext, such as the UI thread.
            var context = SynchronizationContext.Current;

            try
            {
                await Task.Run(async () =>
                {
                    // The list is fixed before the workers start, so workItems.Count is a stable
                    // divisor for the percentage shown in the dialog.
                    var workItems = new List<ICloudItem>(items);

                    token.Token.ThrowIfCancellationRequested();
                    context.Send(_ =>
                    {
                        dialog.Mode = OS.OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;
                        dialog.TotalCount = (ulong)workItems.Count;
                        // Folders add nothing to the byte total and files add their Length, or 0
                        // when it is unknown; so the size bar only tracks files, while the count
                        // includes top-level folders.
                        dialog.TotalSize = (ulong)workItems.Sum(x => (x is FolderItem ? 0 : ((FileItem)x).File.Properties.Length ?? 0));
                    }, null);

                    // These locals are shared by all parallel workers. The two counters change
                    // only through Interlocked. The two flags are written only inside context.Send
                    // on the UI thread and are read by the workers between prompts.
                    long itemsSoFar = 0;
                    long sizeSoFar = 0;
                    bool skipAll = false;
                    bool overwriteAll = false;

                    // TaskHelper.Dop sets how many items are processed at once. Passing the token
                    // stops new items from starting once anything cancels it.
                    await ParallelHelper.ForEachAsync(workItems.AsEnumerable(), TaskHelper.Dop, async item =>
                    {
                        // If the source is the placeholder, we need to delete the whole thing since it will
                        // have been brought down with a copy operation.
                        if (item is ICloudBlobItem && ((ICloudBlobItem)item).IsPlaceholder)
                        {
                            // A placeholder is never transferred. On a move it is deleted through
                            // its own account's SilentDeleteAsync and its parent is refreshed,
                            // with failures only logged; on a copy nothing happens. In both cases
                            // the worker returns without touching the progress counters.
                            if (operationType != StorageOperationType.Copy)
                            {
                                try
                                {
                                    await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).
                                        SilentDeleteAsync(new[] { item }, true);
                                    NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, item.GetParent());
                                }
                                catch (Exception exc)
                                {
                                    Log.Exception(exc);
                                }
                            }
                            return;
                        }

                        // A folder keeps only its own name, because the remote copy or move brings
                        // its contents along; files use their path relative to the source. Worked
                        // suffix example: when copying into the same folder and the Copy resource
                        // reads "Copy", "report.txt" becomes "report - Copy.txt", and a folder
                        // "Docs" becomes "Docs - Copy".
                        string relativeName = (item is ICloudFolderItem)
                            ? item.Name // Top folder only
                            : IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetRelativePath((ICloudBlobItem)item, source);

                        // The top folder needs a suffix
                        if (operationType == StorageOperationType.Copy && source.Equals(target))
                            relativeName = $"{Path.GetFileNameWithoutExtension(relativeName)} - {Properties.Resources.Copy}{Path.GetExtension(relativeName)}";

                        // The source label is Root for container sources and otherwise the source
                        // name shortened to 10 characters. CompareExchange(ref x, 0, 0) is an
                        // atomic read: it only writes 0 when the value is already 0, and it always
                        // returns the current value. The percentage uses integer division, so 3 of
                        // 8 items shows 3*100/8 = 37.
                        context.Send(_ =>
                        {
                            dialog.ItemPath = $"{(source is ICloudContainerItem ? Properties.Resources.Root : source.Name.FormatEllipsis(10))}:{relativeName}";
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                            dialog.Value = dialog.Count * 100 / (ulong)workItems.Count;
                            dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0, 0);

                            // The dialog's cancel button is only polled during these updates; a
                            // click takes effect at the next ThrowIfCancellationRequested.
                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Perform the copy outside the UI thread
                        try
                        {
                            // The first attempt refuses to replace an existing target unless the
                            // user has already chosen overwrite for all items; after a conflict
                            // answered with overwrite, the loop tries again with this flag off.
                            bool failIfExists = !overwriteAll;
                            while (true)
                            {
                                try
                                {
                                    // GetTargetFolder resolves the destination from the relative
                                    // name under the target. CopyFromAsync and MoveFromAsync may
                                    // return null, and then no notification is raised. A move
                                    // reports the old item as deleted and the new folder as
                                    // created, so the views drop one entry and add the other.
                                    if (item is ICloudFolderItem)
                                    {
                                        Folder folder = ((FolderItem)item).Folder;
                                        Folder targetFolder = FileHelper.GetTargetFolder(target, relativeName);
                                        if (operationType == StorageOperationType.Copy)
                                        {
                                            var createdFolder = await targetFolder.CopyFromAsync(folder, failIfExists);
                                            if (createdFolder != null)
                                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(createdFolder));
                                        }
                                        else
                                        {
                                            var movedFolder = await targetFolder.MoveFromAsync(folder, failIfExists);
                                            if (movedFolder != null)
                                            {
                                                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(movedFolder));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The file branch mirrors the folder branch, using
                                        // GetTargetFile and the File-level
                                        // CopyFromAsync/MoveFromAsync calls.
                                        File targetFile = FileHelper.GetTargetFile(target, relativeName);
                                        if (operationType == StorageOperationType.Copy)
                                        {
                                            File createdFile = await targetFile.CopyFromAsync(((FileItem)item).File, failIfExists);
                                            if (createdFile != null)
                                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(createdFile));
                                        }
                                        else
                                        {
                                            var movedFile = await targetFile.MoveFromAsync(((FileItem)item).File, failIfExists);
                                            if (movedFile != null)
                                            {
                                                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(movedFile));
                                            }
                                        }
                                    }
                                    
                                    // Success leaves the retry loop; the item is then counted and
                                    // the dialog is refreshed below.
                                    break;
                                }
                                catch (CloudDriveStorageException ex)
                                {
                                    Log.Exception(ex);

                                    // Any status other than 409 is rethrown to the per-item
                                    // handler. A 409 with skipAll set counts the item as done,
                                    // including its size, and ends this worker's item.
                                    if (ex.HttpErrorCode == 409) // conflict
                                    {
                                        if (skipAll)
                                        {
                                            Interlocked.Increment(ref itemsSoFar);
                                            Interlocked.Add(ref sizeSoFar, item.Size ?? 0);
                                            return;
                                        }

                                        if (!overwriteAll)
                                        {
                                            bool skip = false;
                                            // The lock makes parallel workers queue up so that
                                            // only one overwrite prompt is ever open. Inside, the
                                            // flags are checked again, because another worker may
                                            // have answered "to all" while this one waited; in
                                            // that case no prompt is shown, skip stays false and
                                            // the item is overwritten.
                                            lock (context)
                                            {
                                                context.Send(_ =>
                                                {
                                                    if (token.IsCancellationRequested || skipAll || overwriteAll)
                                                        return;

                                                    bool toAll;
                                                    // Cancel cancels the whole operation, Ignore skips
                                                    // this item, and any other answer means overwrite.
                                                    // With toAll ticked, Ignore sets skipAll and any
                                                    // other answer sets overwriteAll; for example Ignore
                                                    // plus toAll gives skipAll = true and overwriteAll =
                                                    // false.
                                                    switch (TaskDialogHelper.RequestOverwriteItem(dialog.Handle, relativeName, false, out toAll))
                                                    {
                                                        case DialogResult.Cancel:
                                                            token.Cancel();
                                                            break;

                                                        case DialogResult.Ignore: // skip
                                                            skip = true;
                                                            break;
                                                    }

                                                    skipAll = skip && toAll;
                                                    overwriteAll = !skip && toAll;
                                                }, null);
                                            }

                                            // Thrown only after the lock and the UI call are
                                            // finished, so a cancel answered in the prompt does
                                            // not leave the lock held.
                                            token.Token.ThrowIfCancellationRequested();

                                            // A skipped item still counts toward the item and byte
                                            // totals, so the progress can reach 100%.
                                            if (skip || skipAll)
                                            {
                                                Interlocked.Increment(ref itemsSoFar);
                                                Interlocked.Add(ref sizeSoFar, item.Size ?? 0);
                                                return;
                                            }
                                        }

                                        // Retrying with failIfExists false asks the copy or move
                                        // to replace the existing target.
                                        failIfExists = false;
                                        continue;
                                    }

                                    throw;
                                }
                            }

                            // The size is counted only once the remote call has succeeded, or in
                            // the skip and error paths, so each item adds its size exactly once.
                            Interlocked.Increment(ref itemsSoFar);
                            Interlocked.Add(ref sizeSoFar, item.Size ?? 0);

                            context.Send(_ =>
                            {
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                dialog.Value = dialog.Count * 100 / (ulong)workItems.Count;
                                dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);
                        }
                        catch (Exception exc)
                        {
                            // Cancellation ends this item quietly, and ForEachAsync sees the
                            // cancelled token. Any other error is reported inside the lock so that
                            // error boxes never overlap with overwrite prompts.
                            Log.Exception(exc);

                            if (ExceptionHelper.IsCanceled(exc))
                                return;

                            lock (context)
                            {
                                // With several items the user chooses whether to go on, and
                                // answering anything but Yes cancels the rest. A single item only
                                // gets an OK box. Either way the failed item is then counted as
                                // done.
                                if (workItems.Count > 1)
                                {
                                    context.Send(_ =>
                                    {
                                        if (token.IsCancellationRequested)
                                            return;

                                        // ErrorsHalted and the suspended timer keep the
                                        // time-remaining estimate from counting the time the box
                                        // is open.
                                        dialog.Mode = OS.OperationMode.ErrorsHalted;
                                        dialog.SuspendTimer();
                                        if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(exc), IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item)),
                                            Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                        {
                                            token.Cancel();
                                        }
                                        dialog.ResumeTimer();
                                        dialog.Mode = OS.OperationMode.Run;
                                    }, null);

                                    token.Token.ThrowIfCancellationRequested();
                                }
                                else
                                {
                                    context.Send(_ =>
                                    {
                                        dialog.Mode = OS.OperationMode.ErrorsHalted;
                                        dialog.SuspendTimer();
                                        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                                            Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dialog.ResumeTimer();
                                        dialog.Mode = OS.OperationMode.Run;
                                    }, null);
                                }
                            }

                            Interlocked.Increment(ref itemsSoFar);
                            Interlocked.Add(ref sizeSoFar, item.Size ?? 0);
                        }
                    }, token.Token);
                }, token.Token);
            }
            catch (Exception exc)
            {
                // Reached when a worker rethrows or the token is cancelled. A user cancel is
                // silent; any other exception is shown once in the progress dialog's message box.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OS.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Runs whether the operation succeeded, failed or was cancelled, so the dialog
                // never stays open after the method returns.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Deletes with no dialog, no prompts and no way to cancel (CancellationToken.None). Items
        /// that fail CanDelete are passed over, each delete failure is only logged, and a null
        /// array does nothing. CopyMoveAsync uses it to remove placeholders after a move.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items != null)
            {
                // Delete the source
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, async idx =>
                {
                    ICloudItem item = items[idx];
                    if (CanDelete(item))
                    {
                        File file = ((FileItem)item).File;
                        try
                        {
                            await file.DeleteAsync();
                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        }
                        catch (Exception exc)
                        {
                            Log.Exception(exc);
                        }
                    }
                }, CancellationToken.None);
            }
        }

        /// <summary>
        /// Confirms with the user, then deletes all items in parallel and finally drops the source
        /// folder's cached listing. Unlike the copy and upload paths, any single failure ends the
        /// whole operation with one error box, and there is no per-item prompt to continue.
        /// </summary>
        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            // The prompt wording depends on the selection: 3 items use DeleteMultipleItems with
            // the count 3, and one item uses DeleteFolder or DeleteFile with its name.
            string query;
            if (items.Length > 1)
            {
                query = string.Format(Properties.Resources.DeleteMultipleItems, items.Length);
            }
            else
            {
                var item = items[0];
                if (item is FolderItem)
                {
                    query = string.Format(Properties.Resources.DeleteFolder, item.Name);
                }
                else
                {
                    query = string.Format(Properties.Resources.DeleteFile, item.Name);
                }
            }

            // The first item's parent labels the dialog and is the base for each relative path
            // shown.
            ICloudItem source = items[0].GetParent();

            var context = SynchronizationContext.Current;
            OperationsProgressDialog dialog = new OperationsProgressDialog()
            {
                Action = OS.OperationAction.Deleting,
                Mode = OS.OperationMode.Preflight,
                DisplaysTargetPath = false,
                SourcePath = $"{source.StorageAccount.AccountInfo}:{(source is AccountItem ? Properties.Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))}"
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                {
                    // Send blocks the worker until the user answers. A No cancels the token, the
                    // throw that follows skips every delete, and the outer catch then stays
                    // silent.
                    context.Send(_ =>
                    {
                        if (TaskDialogMessageBox.Show(dialog.Handle, query, Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                        {
                            token.Cancel();
                        }
                    }, null);
                    token.Token.ThrowIfCancellationRequested();

                    // Delete the source
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, async idx =>
                    {
						ICloudItem item = items[idx];
                        // Folders use the folder overload and everything else the blob overload,
                        // which accepts only FileItem or MountBlobItem.
                        string relativeName = (item is FolderItem)
                            ? GetRelativePath((ICloudFolderItem)item, source) // Top folder only
                            : GetRelativePath((ICloudBlobItem)item, source);

                        // All dialog fields are changed only on the UI thread, so plain increments
                        // are enough here. Count goes up before the delete runs, so it counts
                        // items started; for example, after the second of 5 items starts, the bar
                        // shows 2*100/5 = 40.
                        context.Send(_ =>
                        {
                            dialog.ItemPath = $"{(source is AccountItem ? Properties.Resources.Root : source.Name.FormatEllipsis(10))}:{relativeName}";
                            dialog.Size += (ulong)item.Size.GetValueOrDefault();
                            dialog.Count++;
                            dialog.Value = dialog.Count * 100 / (ulong)items.Length;

                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        if ((item is FolderItem))
                        {
                            await ((FolderItem)item).Folder.DeleteAsync();
                        }
                        else
                        {
                            await ((FileItem)item).File.DeleteAsync();
                        }

                        // Raised only once the remote delete has returned without throwing.
                        NotificationManager.ChangeNotify((item is FileItem) ? NotificationEvent.ItemDeleted : NotificationEvent.ItemDeleted, item);
                    }, token.Token);

                    // Remove the source directory from the cache
                    Cache.Remove(CacheHelper.GetCacheKey(source));
                }, token.Token);
            }
            catch (Exception exc)
            {
                // Runs for the first failure from any worker, or for a cancel; only a non-cancel
                // error is shown.
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OS.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// An account rename only changes its display name and saves the account list on a worker
        /// thread, then returns true. Folder and file renames run remotely on a worker thread; a
        /// non-null result is reported as a delete of the old item plus creation of the new one,
        /// and errors appear in a box owned by ApplicationHelper.Owner rather than owner. Those two
        /// branches fall through to return false.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null) throw new ArgumentNullException(nameof(item));
            // An empty name is rejected with the same ArgumentNullException as a null one.
            if (string.IsNullOrEmpty(newName)) throw new ArgumentNullException(nameof(newName));

            if (item is AccountItem)
            {
                ((AccountItem)item).StorageAccount.AccountInfo.DisplayName = newName;
                await Task.Run(() => IoC.Resolve<IAccountManager>().Save());

                return true;
            }
            else if (item is FolderItem)
            {
                Folder folder = ((FolderItem)item).Folder;
                try
                {
                    var newFolder = await Task.Run(async () => await folder.RenameAsync(newName));
                    if (newFolder != null)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(newFolder));
                    }
                }
                catch (Exception exc)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (item is FileItem)
            {
                File file = ((FileItem)item).File;
                try
                {
                    var newFile = await Task.Run(async () => await file.RenameAsync(newName));
                    if (newFile != null)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(newFile));
                    }
                }
                catch (Exception exc)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads one local file into the target blob's parent folder. The remote name comes from
        /// the local file name, and the target blob only travels as the state argument.
        /// </summary>
        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob, UploadBehavior behavior, object state)
        {
            if (string.IsNullOrEmpty(item)) throw new ArgumentNullException(nameof(item));
            if (targetBlob == null) throw new ArgumentNullException(nameof(targetBlob));

            return UploadAsync(owner, new string[] { item }, targetBlob.GetParent(), behavior, targetBlob);
        }

        /// <summary>
        /// Uploads virtual files dropped from another application, which the data object describes
        /// with FileGroupDescriptorW entries and delivers as FileContents. Folders are created one
        /// by one first; then files are uploaded in parallel, each copied out of the COM medium
        /// into a temporary file and sent with PutAsync. The finally block ends the asynchronous
        /// drag operation that DropAsync started.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, IDataObject dataObj, FileDescriptor[] items, ICloudItem target)
        {
            // Always false here, so every conflict prompts unless the user has already answered
            // "to all".
            bool forceOverwrite = false;
            // The COM view of the data object is needed to request FileContents by index with a
            // FORMATETC.
            var comDataObj = (System.Runtime.InteropServices.ComTypes.IDataObject)dataObj;
            SynchronizationContext context = SynchronizationContext.Current;
            var source = DragDropHelper.GetOperationSource(comDataObj);
            OperationsProgressDialog dialog = new OperationsProgressDialog()
            {
                Action = OS.OperationAction.Uploading,
                Mode = OS.OperationMode.Preflight,
                TargetPath = $"{target.StorageAccount.AccountInfo}:{this.GetAbsolutePath(target)}",
                Source = source
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();
            try
            {
                await Task.Run(async () =>
                {
                    bool skipAll = false;
                    bool resumeAll = false;
                    bool overwriteAll = forceOverwrite;
                    long itemsSoFar = 0;

                    // Determine the total byte count
                    long totalBytes = items.Where(x => !((x.FileAttributes & FileAttributes.Directory) == FileAttributes.Directory)).Sum(x => x.Size);

                    context.Send(_ =>
                    {
                        dialog.Mode = OS.OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;
                        dialog.TotalCount = (ulong)items.Length;
                        dialog.TotalSize = (ulong)totalBytes;
                    }, null);
                    token.Token.ThrowIfCancellationRequested();

                    // Order the items by name length so that parent folders come ahead of their
                    // contents; the incoming names are relative, for example:
                    //
                    //  folder5
                    //      folder4
                    //          folder3
                    //              folder2
                    //                  folder1
                    //                      file1
                    //                      file2

                    var allDescriptors = DragDropHelper.EnumDescriptors(dataObj.GetData("FileGroupDescriptorW") as MemoryStream).ToArray();
                    // OrderBy is stable, so names of equal length keep their descriptor order.
                    // Because items is re-sorted, the original descriptor index is looked up again
                    // later in allDescriptors.
                    items = items.OrderBy(x => x.FileName.Length).ToArray();

                    // First we need to create all of the folders. The folders won't have a parent id until
                    // it is created by us when we create the containing folder, so we need to cache the
                    // parent id for the folders we create.

                    Dictionary<Folder, string> parentIdLookup = new Dictionary<Folder, string>();
                    // Created one at a time so that each parent exists before its children. The
                    // lookup works only if a Folder produced by GetTargetFolder compares equal to
                    // the folder that CreateAsync returned.
                    foreach (var item in items.Where(x => (x.FileAttributes & FileAttributes.Directory) == FileAttributes.Directory))
                    {
                        // Create the folder
                        var targetFolder = FileHelper.GetTargetFolder(target, item.FileName);
                        // Copying the cached id onto the newly built parent reference is what
                        // places the new folder under the folder created a moment earlier.
                        if (targetFolder.Parent != null && parentIdLookup.TryGetValue(targetFolder.Parent, out string id))
                            targetFolder.Parent.Properties.Id = id;

                        var folder = await targetFolder.CreateAsync(false);
                        if (folder != null)
                        {
                            parentIdLookup[folder] = folder.Properties.Id;
                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                            // A plain increment is enough because this loop runs on one worker
                            // before the parallel phase begins.
                            itemsSoFar++;

                            context.Send(_ =>
                            {
                                dialog.ItemPath = item.FileName;
                                dialog.Count = (ulong)itemsSoFar;

                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);
                        }

                        token.Token.ThrowIfCancellationRequested();
                    }

                    // Called by ParallelState with a completed byte count; it returns true to ask
                    // the transfer to stop once the user has cancelled. totalBytes is read
                    // atomically because upload workers may correct it with Interlocked.Add. For
                    // example, 25 MB done of 100 MB shows 25.
                    Func<long, bool> callback = (completed) =>
                    {
                        context.Send(_ =>
                        {
                            long currentTotal = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                            if (currentTotal > 0)
                            {
                                dialog.TotalSize = (ulong)currentTotal;
                                dialog.Value = (ulong)(completed * 100 / currentTotal);
                            }
                            dialog.Size = (ulong)completed;
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        return token.IsCancellationRequested;
                    };

                    // Sized by all items, folders included; folder slots simply never report
                    // progress.
                    ParallelState parallel = new ParallelState(items.Length, callback);
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, async idx =>
                    {
                        var item = items[idx];
                        // Folders were already created in the sequential pass above.
                        if ((item.FileAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                            return;

                        // The file's parent id is filled in from the folders created earlier, the
                        // same way as for nested folders.
                        var targetFile = FileHelper.GetTargetFile(target, FileHelper.AdjustFileName(item.FileName));
                        if (targetFile.Parent != null && parentIdLookup.TryGetValue(targetFile.Parent, out string id))
                            targetFile.Parent.Properties.Id = id;

                        context.Send(_ =>
                        {
                            dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(source, item.FileName);
                            dialog.TargetPath = $"{target.Name}:{GetRelativePath(new FileItem(targetFile), target)}";
                            
                            long currentTotal = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                            if (currentTotal > 0)
                            {
                                dialog.TotalSize = (ulong)currentTotal;
                                dialog.Value = (ulong)(parallel.TotalBytes * 100 / currentTotal);
                            }

                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Upload the file
                        try
                        {
                            // lindex selects this file's contents by its position in the original,
                            // unsorted descriptor list; FindIndex returns -1 if no name matches.
                            // The request accepts either an HGLOBAL or an IStream medium.
                            System.Runtime.InteropServices.ComTypes.FORMATETC fe = new System.Runtime.InteropServices.ComTypes.FORMATETC()
                            {
                                cfFormat = (short)DataFormats.GetFormat("FileContents").Id,
                                dwAspect = System.Runtime.InteropServices.ComTypes.DVASPECT.DVASPECT_CONTENT,
                                lindex = Array.FindIndex(allDescriptors, d => d.FileName == item.FileName),
                                tymed = System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL | System.Runtime.InteropServices.ComTypes.TYMED.TYMED_ISTREAM
                            };

                            System.Runtime.InteropServices.ComTypes.STGMEDIUM medium;
                            // A failing GetData throws a COMException, which the per-item handler
                            // below catches.
                            comDataObj.GetData(ref fe, out medium);

                            try
                            {
                                if (!medium.tymed.HasFlag(System.Runtime.InteropServices.ComTypes.TYMED.TYMED_HGLOBAL) && !medium.tymed.HasFlag(System.Runtime.InteropServices.ComTypes.TYMED.TYMED_ISTREAM))
                                    throw new System.ApplicationException("Unknown storage medium.");

                                // Copy the stream to a temporary file
                                using (var stream = new System.IO.FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.Read))
                                {
                                    // Read fills the buffer and writes the number of bytes read
                                    // into the unmanaged int at pcbRead, which is allocated once
                                    // per file and freed in the finally block.
                                    var stm = DragDropHelper.GetStream(medium);
                                    try
                                    {
                                        // 64 KB blocks, that is 65536 bytes per read.
                                        const int STREAM_BLOCK_SIZE = 1024 * 64;
                                        var buffer = new byte[STREAM_BLOCK_SIZE];
                                        IntPtr pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));
                                        try
                                        {
                                            int bytesRead;
                                            // The loop stops at the first short read. For example,
                                            // a 150000-byte stream is read as 65536, 65536 and
                                            // 18928 bytes; a stream whose length is an exact
                                            // multiple of 65536 takes one more read that returns
                                            // 0.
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

                                        // Flushed before PutAsync reads the temporary file back by
                                        // its name.
                                        await stream.FlushAsync();

                                        stream.Position = 0;
                                        // Descriptor sizes can differ from the real content. For
                                        // example, a descriptor of 1000 bytes with a 1200-byte
                                        // stream adds 200 to totalBytes, so the percentages stay
                                        // within range.
                                        if (item.Size != stream.Length) // Weird but it may happen
                                            Interlocked.Add(ref totalBytes, stream.Length - item.Size); // Update the final total byte count

                                        bool resume = false;
                                        // Resume and overwrite answers given "to all" both skip
                                        // the failing first attempt.
                                        bool failIfExists = (!overwriteAll && !resumeAll);

                                        while (true)
                                        {
                                            try
                                            {
                                                // The upload reads the temporary file by path. Each
                                                // progress report goes through ParallelState, whose
                                                // return value tells PutAsync whether to stop.
                                                targetFile = await targetFile.PutAsync(stream.Name, stream.Length, failIfExists, resume || resumeAll, bytesUploaded =>
                                                {
                                                    return parallel.SetProgress(idx, bytesUploaded);
                                                });

                                                // Returning here skips the counting at the end of
                                                // the worker, but the finally blocks still release
                                                // the COM stream, delete the temporary file and free
                                                // the medium.
                                                Interlocked.Increment(ref itemsSoFar);
                                                
                                                if (targetFile != null)
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                                                return;
                                            }
                                            catch (CloudDriveStorageException ex)
                                            {
                                                Log.Exception(ex);

                                                // When another worker has already set overwriteAll
                                                // or resumeAll, the prompt returns at once with skip
                                                // and resume still false, and the retry then relies
                                                // on the "all" flags.
                                                if (ex.HttpErrorCode == 409) // conflict
                                                {
                                                    bool skip = false;
                                                    if (!skipAll)
                                                    {
                                                        lock (context)
                                                        {
                                                            context.Send(_ =>
                                                            {
                                                                if (token.IsCancellationRequested || overwriteAll || skipAll || resumeAll)
                                                                    return;

                                                                bool overwrite = false;
                                                                bool toAll = false;
                                                                // Cancel stops everything, Ignore skips, No resumes
                                                                // the partial upload and OK overwrites. With toAll
                                                                // ticked, all three "all" flags are replaced by this
                                                                // answer.
                                                                switch (TaskDialogHelper.RequestOverwriteItem(dialog.Handle, item.FileName, false, out toAll))
                                                                {
                                                                    case DialogResult.Cancel:
                                                                        token.Cancel();
                                                                        break;

                                                                    case DialogResult.Ignore: // skip
                                                                        skip = true;
                                                                        break;

                                                                    case DialogResult.No: // resume
                                                                        resume = true;
                                                                        break;

                                                                    case DialogResult.OK: // overwrite
                                                                        overwrite = true;
                                                                        break;
                                                                }

                                                                // Set the 'all' flags
                                                                if (toAll)
                                                                {
                                                                    skipAll = skip;
                                                                    overwriteAll = overwrite;
                                                                    resumeAll = resume;
                                                                }
                                                            }, null);
                                                        }

                                                        token.Token.ThrowIfCancellationRequested();
                                                    }

                                                    // A skip still advances the count and reports the
                                                    // file's full length to ParallelState, so the byte
                                                    // bar reaches its end; a true return from
                                                    // SetProgress cancels the operation.
                                                    if (skip || skipAll)
                                                    {
                                                        Interlocked.Increment(ref itemsSoFar);
                                                        if (parallel.SetProgress(idx, stream.Length))
                                                            token.Cancel();
                                                        return;
                                                    }

                                                    // Retries without the exists check; resume is passed
                                                    // through if it was chosen.
                                                    failIfExists = false;
                                                    continue;
                                                }

                                                throw;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // Runs after success, skip or failure, so temporary files
                                        // never outlive the item.
                                        if (stm != null)
                                            Marshal.ReleaseComObject(stm);

                                        stream.Close();
                                        FileHelper.Delete(stream.Name);
                                    }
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

                            // In this upload path a cancel is turned into a cancelled token and
                            // rethrown, which ends the whole operation.
                            if (ExceptionHelper.IsCanceled(exc))
                            {
                                token.Cancel();
                                token.Token.ThrowIfCancellationRequested();
                            }

                            // With several files the user chooses whether to continue; a single
                            // file rethrows, so the outer handler shows the error.
                            if (items.Length > 1)
                            {
                                lock (context)
                                {
                                    context.Send(_ =>
                                    {
                                        if (token.IsCancellationRequested)
                                            return;

                                        dialog.Mode = OS.OperationMode.ErrorsHalted;
                                        dialog.SuspendTimer();
                                        // The message names the remote target path, not the
                                        // dropped file's name.
                                        if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(exc), targetFile.Path),
                                            Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                        {
                                            token.Cancel();
                                        }
                                        dialog.ResumeTimer();
                                        dialog.Mode = OS.OperationMode.Run;
                                    }, null);

                                    token.Token.ThrowIfCancellationRequested();
                                }
                            }
                            else
                            {
                                // rethrow
                                throw;
                            }
                        }

                        // Reached after a handled error; the item is still counted, and its
                        // descriptor size is reported as done.
                        Interlocked.Increment(ref itemsSoFar);
                        parallel.SetProgress(idx, item.Size);
                    }, token.Token);
                }, token.Token);
            }
            catch (Exception exc)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OS.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // Reports the end of the asynchronous drag back to the source with a Copy effect;
                // DropAsync called StartOperation before handing over.
                DragDropHelper.GetAsync(dataObj)?.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Uploads local files and folders. ForceOverwrite starts with overwrite for every item,
        /// Asynchronous means the call comes from an asynchronous shell drag, and Move deletes each
        /// local file once its upload succeeds. Like the virtual-file upload, folders are created
        /// first and files are uploaded in parallel with the same conflict prompts.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state)
        {
            bool forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);
            var context = SynchronizationContext.Current;

            // The event is used unless the upload comes from an asynchronous shell drag
            var e = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);
            
            OperationsProgressDialog dialog = new OperationsProgressDialog()
            {
                Action = OS.OperationAction.Uploading,
                Mode = OS.OperationMode.Preflight,
                TargetPath = $"{target.StorageAccount.AccountInfo}:{this.GetAbsolutePath(target)}",
                SourcePath = Path.GetDirectoryName(items[0])
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();
            try
            {
                // The task is stored rather than awaited at once, so that for synchronous calls
                // the UI thread can pump messages while it runs.
                var t = Task.Run(async () =>
                {
                    try
                    {
                        bool skipAll = false;
                        bool resumeAll = false;
                        bool overwriteAll = forceOverwrite;
                        // Relative names are measured from the first path's own parent. For
                        // example, C:\data\photos\ is trimmed to C:\data\photos, and its parent is
                        // C:\data.
                        string parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));

                        // Enumerate all our sources now as the sources may not be valid later on (for drag/drop operations)
                        List<FileSystemInfo> workItems = DiscoverFiles(items, (totalCount, totalSize) =>
                        {
                            // Discovery reports running totals to the dialog, and a true return
                            // asks DiscoverFiles to stop and return null.
                            context.Send(_ =>
                            {
                                dialog.TotalCount = totalCount;
                                dialog.TotalSize = totalSize;

                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);
                            return token.IsCancellationRequested;
                        });
                        // Must come before workItems is used, because a cancelled discovery
                        // returns null.
                        token.Token.ThrowIfCancellationRequested();

                        // Sort the items so that the files are grouped by folder then part-path
                        workItems.Sort((x, y) => x.FullName.Length.CompareTo(y.FullName.Length));

                        long itemsSoFar = 0;

                        // Determine the total byte count
                        long totalBytes = workItems.OfType<FileInfo>().Sum(x => x.Length);

                        context.Send(_ =>
                        {
                            dialog.Mode = OS.OperationMode.Run;
                            dialog.ShowsTimeRemaining = true;
                            dialog.TotalValue = 100;
                            // This count includes directories; the item counter also counts
                            // created folders, so both sides match.
                            dialog.TotalCount = (ulong)workItems.Count();
                            dialog.TotalSize = (ulong)totalBytes;
                        }, null);

                        // First we need to create all of the folders. The folders won't have a parent id until
                        // it is created by us when we create the containing folder, so we need to cache the
                        // parent id for the folders we create.

                        Dictionary<Folder, string> parentIdLookup = new Dictionary<Folder, string>();
                        // After the sort by full-path length, each directory comes after its
                        // parent. For example, C:\d\p (6 characters) comes before C:\d\p\q, so the
                        // parent id is cached before it is needed.
                        foreach (DirectoryInfo item in workItems.OfType<DirectoryInfo>())
                        {
                            // Create the folder

                            string relativeName = FileHelper.GetRelativePath(item, parentDirectory);
                            var targetFolder = FileHelper.GetTargetFolder(target, FileHelper.AdjustFileName(relativeName));
                            if (targetFolder.Parent != null && parentIdLookup.TryGetValue(targetFolder.Parent, out string id))
                                targetFolder.Parent.Properties.Id = id;

                            var folder = await targetFolder.CreateAsync(false);
                            if (folder != null)
                            {
                                parentIdLookup[folder] = folder.Properties.Id;
                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                                itemsSoFar++;

                                context.Send(_ =>
                                {
                                    dialog.ItemPath = relativeName;
                                    dialog.Count = (ulong)itemsSoFar;

                                    if (dialog.IsCancelled)
                                        token.Cancel();
                                }, null);
                            }

                            token.Token.ThrowIfCancellationRequested();
                        }

                        // totalBytes is never changed after discovery in this path, so it is read
                        // directly here.
                        Func<long, bool> callback = (completed) =>
                        {
                            context.Send((_) =>
                            {
                                if (totalBytes > 0)
                                    dialog.Value = (ulong)(completed * 100 / totalBytes);

                                dialog.Size = (ulong)completed;
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);

                            return token.IsCancellationRequested;
                        };

                        // Keeps only files, so indices from here on, and the ParallelState size,
                        // cover files alone.
                        workItems = workItems.OfType<FileInfo>().Cast<FileSystemInfo>().ToList();
                        ParallelState parallel = new ParallelState(workItems.Count, callback);
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop, async idx =>
                        {
                            FileSystemInfo fi = workItems[idx];
                            string relativeName = FileHelper.GetRelativePath(fi, parentDirectory);
                            var targetFile = FileHelper.GetTargetFile(target, FileHelper.AdjustFileName(relativeName));
                            if (targetFile.Parent != null && parentIdLookup.TryGetValue(targetFile.Parent, out string id))
                                targetFile.Parent.Properties.Id = id;

                            context.Send(_ =>
                            {
                                dialog.ItemPath = fi.FullName;
                                if (totalBytes > 0)
                                    dialog.Value = (ulong)(parallel.TotalBytes * 100 / totalBytes);
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                    token.Cancel();
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            // Upload the file
                            try
                            {
                                string source = fi.FullName;

                                bool resume = false;
                                bool failIfExists = (!overwriteAll && !resumeAll);
                                while (true)
                                {
                                    try
                                    {
                                        // The local file is uploaded straight from disk, with no
                                        // temporary copy.
                                        targetFile = await targetFile.PutAsync(source, ((FileInfo)fi).Length, failIfExists, (resume || resumeAll), bytesUploaded =>
                                        {
                                            return parallel.SetProgress(idx, bytesUploaded);
                                        });

                                        // Only a successful upload deletes the local source;
                                        // skipped and failed files stay in place.
                                        if (behavior.HasFlag(UploadBehavior.Move))
                                            ShellFileOperationHelper.DeleteFiles(owner, new string[] { fi.FullName }, true, true);

                                        if (targetFile != null)
                                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));

                                        // Leaving the loop with break lets the counting below run
                                        // once for the file.
                                        break;
                                    }
                                    catch (CloudDriveStorageException ex)
                                    {
                                        Log.Exception(ex);

                                        if (ex.HttpErrorCode == 409) // conflict
                                        {
                                            bool skip = false;
                                            if (!skipAll)
                                            {
                                                lock (context)
                                                {
                                                    context.Send(_ =>
                                                    {
                                                        if (token.IsCancellationRequested || overwriteAll || skipAll || resumeAll)
                                                            return;

                                                        bool overwrite = false;
                                                        bool toAll = false;
                                                        switch (TaskDialogHelper.RequestOverwriteItem(dialog.Handle, relativeName, false, out toAll))
                                                        {
                                                            case DialogResult.Cancel:
                                                                token.Cancel();
                                                                break;

                                                            case DialogResult.Ignore: // skip
                                                                skip = true;
                                                                break;

                                                            case DialogResult.No: // resume
                                                                resume = true;
                                                                break;

                                                            case DialogResult.OK: // overwrite
                                                                overwrite = true;
                                                                break;
                                                        }

                                                        if (toAll)
                                                        {
                                                            skipAll = skip;
                                                            overwriteAll = overwrite;
                                                            resumeAll = resume;
                                                        }
                                                    }, null);
                                                }

                                                token.Token.ThrowIfCancellationRequested();
                                            }

                                            // A skip counts the file and reports its full length,
                                            // then returns before the final counting.
                                            if (skip || skipAll)
                                            {
                                                Interlocked.Increment(ref itemsSoFar);
                                                if (parallel.SetProgress(idx, ((FileInfo)fi).Length))
                                                    token.Cancel();
                                                return;
                                            }

                                            failIfExists = false;
                                            continue;
                                        }

                                        throw;
                                    }
                                }
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);

                                // Here a cancel ends this file quietly; the token has already been
                                // cancelled, so the other workers stop as well.
                                if (ExceptionHelper.IsCanceled(exc))
                                    return;

                                if (workItems.Count > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested)
                                                return;

                                            dialog.Mode = OS.OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();
                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(exc), relativeName),
                                                Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                            {
                                                token.Cancel();
                                            }
                                            dialog.ResumeTimer();
                                            dialog.Mode = OS.OperationMode.Run;
                                        }, null);

                                        token.Token.ThrowIfCancellationRequested();
                                    }
                                }
                                else
                                {
                                    // rethrow
                                    throw;
                                }
                            }

                            Interlocked.Increment(ref itemsSoFar);
                            parallel.SetProgress(idx, ((FileInfo)fi).Length);
                        }, token.Token);
                    }
                    finally
                    {
                        // Set even when the worker throws, so the waiting loop below always ends.
                        if (e != null)
                            e.Set();
                    }
                }, token.Token);

                if (e != null)
                {
                    // Polls every 250 ms and pumps messages between polls. Without DoEvents, the
                    // worker's context.Send calls would wait on a UI thread blocked here, and the
                    // dialog would freeze.
                    while (WaitHandle.WaitAny(new[] { e }, TimeSpan.FromMilliseconds(250)) == WaitHandle.WaitTimeout)
                        Application.DoEvents();

                    // Awaiting the finished task rethrows any exception it ended with into the
                    // catch below.
                    e.Dispose();
                    e = null;
                    await t;
                }
                else
                    await t;
            }
            catch (Exception exc)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OS.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// The caller's callback ignores byte counts, so it is wrapped to take and drop the count.
        /// Mount items stream through a ProgressAwareStream wrapper, FileItems use File.GetAsync
        /// directly, and any other item type throws at the FileItem cast.
        /// </summary>
        public async Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<bool> callback)
        {
            if (item is null)
                throw new ArgumentNullException(nameof(item));
            if (stream is null)
                throw new ArgumentNullException(nameof(stream));

            Func<long, bool> func = (_) => callback != null && callback();


            if (item is IMountItem)
                using (ProgressAwareStream wrapper = new ProgressAwareStream(stream, func))
                    await ((IMountItem)item).DownloadAsync(wrapper);
            else
                await ((FileItem)item).File.GetAsync(stream, func);
        }

        /// <summary>
        /// Expands the selection into individual files and downloads them in parallel. Each file is
        /// written to "&lt;name&gt;.download", then renamed over the final name and given the
        /// remote modification time. Returns true only when every item was handled; a cancel or an
        /// error that stops the run returns false.
        /// </summary>
        public async Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state)
        {
            ICloudItem source = items[0].GetParent();
            var context = SynchronizationContext.Current;
            OperationsProgressDialog dialog = new OperationsProgressDialog()
            {
                Action = OS.OperationAction.Downloading,
                Mode = OS.OperationMode.Preflight,
                SourcePath = $"{source.StorageAccount.AccountInfo}:{(source is AccountItem ? Properties.Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))}",
                TargetPath = target
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            // Must be obtained in order for the shell hosted progress dialog to become visible
            HandleRef handleRef = dialog.HandleRef;

            // The token is disposed in the finally block, so the workers must not outlive this
            // method; Task.Run is awaited before that happens.
            CancellationTokenSource token = new CancellationTokenSource();
            try
            {
                await Task.Run(async () =>
                {
                    bool skipAll = false;
                    // DownloadBehavior.Overwrite starts as if the user had already answered
                    // overwrite for all.
                    bool overwriteAll = behavior.HasFlag(DownloadBehavior.Overwrite);

                    // Obtain the contents of the folders and then list them on
                    // the UI
                    List<ICloudItem> workItems = await DiscoverAsync(handleRef, items, ListBehavior.SkipPlaceholders, token.Token, (inc, incSize) =>
                    {
                        // Totals grow step by step as each selected item is expanded, so the
                        // dialog shows the discovery progressing.
                        context.Send(delegate
                        {
                            dialog.TotalCount += inc;
                            dialog.TotalSize += incSize;

                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);
                    });
                    token.Token.ThrowIfCancellationRequested();

                    long itemsSoFar = 0;

                    // Determine the total byte count
                    long totalBytes = workItems.Sum(x => x.Size ?? 0);

                    context.Send((_) =>
                    {
                        dialog.Mode = OS.OperationMode.Run;
                        dialog.ShowsTimeRemaining = true;
                        dialog.TotalValue = 100;
                    }, null);

                    // Reports the completed byte count passed in by ParallelState and asks the
                    // transfer to stop once the user has cancelled.
                    Func<long, bool> callback = (completed) =>
                    {
                        context.Send((_) =>
                        {
                            if (totalBytes > 0)
                                dialog.Value = (ulong)(completed * 100 / totalBytes);

                            dialog.Size = (ulong)completed;
                            dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        return token.IsCancellationRequested;
                    };

                    // ParallelState is sized from the expanded work items.
                    ParallelState parallel = new ParallelState(workItems.Count, callback);
                    // SkipPlaceholders discovery leaves folder entries out, so these items are
                    // treated as blobs for naming.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, async idx =>
                    {
                        var item = workItems[idx];
                        string relativeName = GetRelativePath((ICloudBlobItem)item, source);
                        string targetFileName = Path.Combine(target, FileHelper.AdjustLocalFileName(relativeName));

                        context.Send(_ =>
                        {
                            // Mount items are labelled by their mount point and path, and other
                            // items by the source name shortened to 10 characters.
                            if (item is IMountItem)
                                dialog.ItemPath = $"{((IMountItem)item).GetMountPoint().Name}:{GetPath(item)}";
                            else
                                dialog.ItemPath = $"{source.Name.FormatEllipsis(10)}:{relativeName}";

                            if (totalBytes > 0)
                                dialog.Value = (ulong)(parallel.TotalBytes * 100 / totalBytes);

                            if (dialog.IsCancelled)
                                token.Cancel();
                        }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Download the file
                        try
                        {
                            // Creates any missing local subfolders for nested relative paths; it
                            // does nothing when they already exist.
                            Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                            FileInfo fi = new FileInfo(targetFileName);
                            // Only an existing file triggers the prompt. Cancel stops everything,
                            // Ignore skips, and any other answer overwrites, with toAll turning
                            // the answer into skipAll or overwriteAll.
                            if (!overwriteAll && fi.Exists)
                            {
                                bool skip = false;
                                if (!skipAll)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (skipAll || overwriteAll || token.IsCancellationRequested)
                                                return;

                                            bool toAll = false;
                                            switch (TaskDialogHelper.RequestOverwriteFile(dialog.Handle, targetFileName, out toAll))
                                            {
                                                case DialogResult.Cancel:
                                                    token.Cancel();
                                                    break;

                                                case DialogResult.Ignore: // skip
                                                    skip = true;
                                                    break;
                                            }

                                            skipAll = skip && toAll;
                                            overwriteAll = !skip && toAll;
                                        }, null);
                                    }

                                    token.Token.ThrowIfCancellationRequested();
                                }

                                // A skipped file counts as complete, with its full size, so the
                                // byte bar does not stall.
                                if (skip || skipAll)
                                {
                                    Interlocked.Increment(ref itemsSoFar);
                                    if (parallel.SetProgress(idx, item.Size ?? 0))
                                        token.Cancel();
                                    return;
                                }
                            }

                            // OpenOrCreate reuses a partial ".download" file from an earlier run.
                            // The sharing flags let other handles read, write or delete the file
                            // while it is being written.
                            using (var stream = new FileStream(targetFileName + ".download", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read | FileShare.Write | FileShare.Delete))
                            {
                                if (item is FileItem)
                                {
                                    // FileItems download through File.GetAsync, and MountBlobItems
                                    // through a progress wrapper around the same stream; any other
                                    // item type writes nothing.
                                    await ((FileItem)item).File.GetAsync(stream, bytesDownloaded =>
                                    {
                                        return parallel.SetProgress(idx, bytesDownloaded);
                                    });
                                }
                                else if (item is MountBlobItem)
                                {
                                    var mbi = (MountBlobItem)item;
                                    using (var wrapper = new ProgressAwareStream(stream, bytesDownloaded =>
                                    {
                                        return parallel.SetProgress(idx, bytesDownloaded);
                                    }))
                                        await mbi.DownloadAsync(wrapper);
                                }

                                // OpenOrCreate keeps the blocks a resumed download skips; bytes
                                // left past the new content by an earlier attempt are cut off.
                                stream.SetLength(Math.Max(stream.Position, item.Size ?? 0));
                            }

                            // Transfer to the local file
                            if (fi.Exists)
                                FileHelper.Delete(targetFileName);

                            // File.Move fails when the destination exists, hence the delete just
                            // before it. fi.Exists still holds the state read before the download
                            // began, because FileInfo caches it.
                            System.IO.File.Move(targetFileName + ".download", targetFileName);

                            // Adjust file times
                            FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                        }
                        catch (Exception exc)
                        {
                            Log.Exception(exc);

                            // A cancel cancels the token and rethrows, which ends every worker.
                            if (ExceptionHelper.IsCanceled(exc))
                            {
                                token.Cancel();
                                token.Token.ThrowIfCancellationRequested();
                            }

                            // With IgnoreErrors a failure leaves an empty file at the target name
                            // and the run goes on, and the item is counted as done.
                            if (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                            {
                                // Create the file so the caller knows it is there for sure
                                System.IO.File.Create(targetFileName).Close();
                            }
                            else
                            {
                                // If we are downloading more than one item ask whether we should continue
                                // otherwise, just throw to notify the user
                                if (workItems.Count > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested)
                                                return;

                                            dialog.Mode = OS.OperationMode.ErrorsHalted;
                                            dialog.SuspendTimer();
                                            if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Properties.Error.Continue, ExceptionHelper.GetExceptionMessage(exc), relativeName),
                                                Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                            {
                                                token.Cancel();
                                            }
                                            dialog.ResumeTimer();
                                            dialog.Mode = OS.OperationMode.Run;
                                        }, null);

                                        token.Token.ThrowIfCancellationRequested();
                                    }
                                }
                                else
                                    throw;
                            }
                        }

                        Interlocked.Increment(ref itemsSoFar);
                        parallel.SetProgress(idx, item.Size ?? 0);
                    }, token.Token);
                }, token.Token);

                // Reached only when every worker has finished without an unhandled exception.
                return true;
            }
            catch (Exception exc)
            {
                if (!token.IsCancellationRequested)
                {
                    dialog.Mode = OS.OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc),
                        Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// The form is chosen by the first test that matches: an account as the first item, then
        /// any mount item, then any folder, then all files. A selection matching none of these
        /// opens nothing. Forms are owned by ApplicationHelper.HandleRef rather than owner.
        /// </summary>
        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if (items == null || items.Length == 0 || !items.All(x => this.CanShowProperties(x)))
                return;

            if (items[0] is AccountItem)
            {
                var dialog = new AccountDetailsForm(((AccountItem)items[0]).StorageAccount.AccountInfo);
                dialog.ShowInTaskbar = true;
                // Only an OK close applies changes: the edited details become a new StorageAccount
                // that replaces the old one in the account manager, and the views get an
                // ItemReplaced notification.
                dialog.FormClosed += (sender, e) =>
                {
                    if (dialog.DialogResult == DialogResult.OK)
                    {
                        IStorageAccountInfo accountInfo = dialog.Controller.Model.ToStorageAccountInfo();
                        if (accountInfo != null)
                        {
                            var newAccount = new StorageAccount(accountInfo, StorageAccountType.CloudDrive);
                            IoC.Resolve<IAccountManager>().Update((StorageAccount)((AccountItem)items[0]).StorageAccount, newAccount);
                            NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, items[0], new AccountItem(newAccount));
                        }
                    }
                };
                FormHelper.ShowForm(ApplicationHelper.HandleRef, dialog);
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
        /// Left empty; CanCreateNewContainer returns false, so this path is not offered.
        /// </summary>
        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
        }

        /// <summary>
        /// The form receives the parent and does the creation itself.
        /// </summary>
        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
        }

        /// <summary>
        /// The checks run in a fixed order: no target, a read-only account or mount, or the
        /// DownloadOnly marker all give None. Cloud items may only move within the same account and
        /// type. Local file drops and asynchronous virtual-file drops allow copy or move. Worked
        /// example for the last line: with Copy|Move allowed, keyState 4 gives Move and keyState 0
        /// gives Copy; with only Move allowed and keyState 0, the result is None.
        /// </summary>
        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
        {
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            if (target == null)
                return DragDropEffects.None;

            if (target.StorageAccount.IsReadOnly)
                return DragDropEffects.None;

            if (target is IMountPoint && ((IMountPoint)target).IsReadOnly)
                return DragDropEffects.None;

            if (target is IMountItem && ((IMountItem)target).GetMountPoint().IsReadOnly)
                return DragDropEffects.None;

            if (data.GetDataPresent(CFSTR_DOWNLOADONLY))
                return DragDropEffects.None;

            if (data.GetDataPresent(typeof(ICloudItem[])))
            {
                // ICloudItem object drag over; this is a copy/move drop drag operation
                ICloudItem[] sourceItems = data.GetData(typeof(ICloudItem[])) as ICloudItem[];
                if (sourceItems != null && sourceItems.Length > 0)
                {
                    var sourceAccount = sourceItems[0].StorageAccount;

                    if (target.StorageAccount.Type != sourceAccount.Type)
                    {
                        return DragDropEffects.None; // Target cannot accept this object
                    }

                    // Dragging from one account to another of the same type is refused in the else
                    // branch below.
                    if (target.StorageAccount.Equals(sourceAccount))
                    {
                        // Dragged over the same source directory or any child directory in the 
                        // hierarchy - thus it cannot accept it
                        if (target.Equals(sourceItems[0].GetParent()))
                            return DragDropEffects.None;

                        // Collects the target and all its ancestors. A dragged folder found among
                        // them would be dropped into itself or its own descendant.
                        List<ICloudItem> directories = new List<ICloudItem>() { target };
                        for (ICloudItem dir = target.GetParent(); dir != null; dir = dir.GetParent())
                            directories.Add(dir);

                        foreach (ICloudItem item in sourceItems)
                        {
                            // Only items built on StorageItemBase are accepted in an item drag.
                            if (!(item is StorageItemBase))
                                return DragDropEffects.None;

                            if (!(item is ICloudBlobItem) && directories.Contains(item))
                                return DragDropEffects.None;
                        }
                    }
                    else
                    {
                        return DragDropEffects.None; // Cannot move/copy between accounts
                    }
                }
                else
                {
                    return DragDropEffects.None;
                }
                // An item drag always offers Move, whatever keys are held; if Move is not allowed,
                // the result is None.
                return allowedEffects & DragDropEffects.Move;
            }
            else if (data.GetDataPresent(DataFormats.FileDrop))
            {
                // hDrop drag-over; this is a copy drop drag operation
            }
            else if (data.GetDataPresent("FileGroupDescriptorW"))
            {
                // Virtual files are accepted only from sources that support asynchronous transfer,
                // because DropAsync uploads them only when an asynchronous operation object is
                // available.
                var async = DragDropHelper.IsAsync(data);
                if (!async)
                    return DragDropEffects.None;
            }
            else
                return DragDropEffects.None;

            // Shift moves, otherwise copy
            return allowedEffects & ((keyState & 4) == 4 ? DragDropEffects.Move : DragDropEffects.Copy);

        }

        /// <summary>
        /// Account items cannot be dragged. The data carries the item array, Move as both preferred
        /// and actual effect (each a 4-byte integer), and FileDrop paths formed by joining
        /// hdropTarget with each item name.
        /// </summary>
        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            if (items == null || items.Length == 0 || items.Any(x => x is AccountItem))
                return null;

            List<KeyValuePair<string, object>> result = new List<KeyValuePair<string, object>>() {
                new KeyValuePair<string, object>(typeof(ICloudItem[]).ToString(), items),
                new KeyValuePair<string, object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)(DragDropEffects.Move)))),
                new KeyValuePair<string, object>(CFSTR_DROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)(DragDropEffects.Move)))),
                new KeyValuePair<string, object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray())
            };

            // Mount items and copy-only drags are marked so that dropping them back onto this
            // storage is refused.
            if (items.Any(x => x is IMountItem) || effects == DragDropEffects.Copy)
                result.Add(new KeyValuePair<string, object>(CFSTR_DOWNLOADONLY, new MemoryStream(BitConverter.GetBytes(1))));

            return result.ToArray();
        }

        /// <summary>
        /// Items from this program go to CopyMoveAsync, with Move chosen when the Move flag is
        /// present. Local paths go to the path-based UploadAsync, and virtual files go to the
        /// data-object UploadAsync.
        /// </summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            if (dataObj.GetDataPresent(typeof(ICloudItem[])))
            {
                ICloudItem[] sourceItems = dataObj.GetData(typeof(ICloudItem[])) as ICloudItem[];
                if (sourceItems != null && sourceItems.Length > 0)
                {
                    await this.CopyMoveAsync(owner, sourceItems, target, effects.HasFlag(DragDropEffects.Move) ? StorageOperationType.Move : StorageOperationType.Copy);
                }
            }
            else if (dataObj.GetDataPresent(DataFormats.FileDrop))
            {
                string[] items = dataObj.GetData(DataFormats.FileDrop) as string[];
                if (items != null && items.Length > 0)
                {
                    UploadBehavior behavior = UploadBehavior.None;
                    // For an asynchronous drag, StartOperation is called before the upload and
                    // EndOperation in the finally block. The Asynchronous flag tells UploadAsync
                    // to await the worker instead of pumping messages.
                    if (DragDropHelper.IsAsync(dataObj))
                    {
                        behavior |= UploadBehavior.Asynchronous;
                        var op = DragDropHelper.GetAsync(dataObj);
                        op?.StartOperation(IntPtr.Zero);
                    }
                    if (effects.HasFlag(DragDropEffects.Move))
                        behavior |= UploadBehavior.Move;

                    try
                    {
                        // The boxed false is only the state argument; the behavior flags drive the
                        // upload.
                        await this.UploadAsync(owner, items, target, behavior, false);
                    }
                    finally
                    {
                        // The operation started above is ended once the upload is over.
                        if (behavior.HasFlag(UploadBehavior.Asynchronous))
                            DragDropHelper.GetAsync(dataObj)?.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                    }
                }
            }
            else if (dataObj.GetDataPresent("FileGroupDescriptorW"))
            {
                try
                {
                    var mem = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;
                    if (mem != null)
                    {
                        // Entries with zero attributes are dropped. Without an asynchronous
                        // operation object nothing is uploaded, and any failure here is only
                        // logged.
                        var fd = DragDropHelper.EnumDescriptors(mem).Where(x => x.FileAttributes > 0).ToArray();
                        if (fd.Length > 0)
                        {
                            var op = DragDropHelper.GetAsync(dataObj);
                            if (op != null)
                            {
                                op.StartOperation(IntPtr.Zero);

                                await this.UploadAsync(owner, dataObj, fd, target);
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

        public ICloudItem GetContainer(ICloudItem item)
        {
            return null;
        }

        /// <summary>
        /// Always returns a FolderItem, built from the account root or the parent folder, for the
        /// given name. Parents of any other kind give null.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null)
                throw new ArgumentNullException(nameof(parent));

            if (parent is ICloudAccountItem)
            {
                var folder = new CloudDriveStorage(parent.StorageAccount).GetFolderReference(name);
                return new FolderItem(folder);
            }
            else if (parent is ICloudFolderItem)
            {
                var folder = ((FolderItem)parent).Folder.GetFolderReference(name);
                return new FolderItem(folder);
            }

            return null;
        }

        /// <summary>
        /// Mount items list their mount point under their prefix, and a mount point lists from its
        /// root. Otherwise the drive root or the folder is listed, flattened when FlattenHierarchy
        /// is set. Folders alone keep folders, plus mount-point files when MountPoints is set;
        /// Files alone keeps files; both flags or neither keep everything.
        /// </summary>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            IEnumerable<ICloudDriveItem> result;

            // Handle mount point stuff...
            if (item is IMountItem)
            {
                return await ((IMountItem)item).GetMountPoint().ListAsync(((IMountItem)item).MountInfo.Prefix, behavior, token);
            }
            else if (item is Mount.MountPoint)
            {
                return await ((Mount.MountPoint)item).ListAsync(null, behavior, token);
            }

            IStorageAccount account = item.StorageAccount;
            bool flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);

            if (item is ICloudAccountItem || item is ICloudContainerItem)
                result = await (new CloudDriveStorage(account)).ListFilesAsync(owner, null, flattenHierarchy, token);
            else
                result = await (new CloudDriveStorage(account)).ListFilesAsync(owner, ((FolderItem)item).Folder, flattenHierarchy, token);

            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (!behavior.HasFlag(ListBehavior.Files))
                    result = result.Where(x => x is Folder || ((behavior.HasFlag(ListBehavior.MountPoints))
                        && x is File && MountPointManager.IsMountPoint(new FileItem((File)x))));
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                result = result.OfType<File>().Cast<ICloudDriveItem>();
            }

            // Select is deferred, so each enumeration of the result builds new wrappers and checks
            // mount points again. A mount-point file whose mount point cannot be created is
            // returned as a plain FileItem.
            return result.Select(x =>
            {
                if (x is Folder)
                    return (ICloudItem)new FolderItem((Folder)x);

                // Mount points
                var fileItem = new FileItem((File)x);
                if (MountPointManager.IsMountPoint(fileItem))
                {
                    var mountPoint = MountPointManager.CreateMountPoint(fileItem);
                    if (mountPoint != null)
                        return mountPoint;
                }

                return fileItem;
            });
        }

        /// <summary>
        /// No custom columns, so the column value, save and load members below have nothing to do.
        /// </summary>
        public ColumnHeader[] GetCustomColumns()
        {
            return new ColumnHeader[] { };
        }

        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            return null;
        }

        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {}

        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {}

        /// <summary>
        /// Returning 0 makes every pair compare equal, leaving the order to the caller.
        /// </summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            return 0;
        }
        #endregion

        /// <summary>
        /// Expands the selection into a flat list. Folders, and accounts only when ExpandContainers
        /// is set, are listed with their whole hierarchy. After each input item the callback
        /// receives that item's file count and byte total, and cancellation is checked. Example: a
        /// folder holding 3 files of 300 bytes in total and one subfolder gives 3 FileItems, the
        /// subfolder and the folder itself, and the callback gets (3, 300); with SkipPlaceholders
        /// only the 3 files remain.
        /// </summary>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior,
            CancellationToken token, Action<ulong, ulong> callback)
        {
            bool skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            bool expandDrives = behavior.HasFlag(ListBehavior.ExpandContainers);
            List<ICloudItem> result = new List<ICloudItem>();

            // Discover any directories in the passed in items
            foreach (var item in items)
            {
                ulong increment = 0, incrementSize = 0;

                if (item is AccountItem || item is FolderItem)
                {
                    // Directories must always be listed (other than the account item)

                    if (item is FolderItem || expandDrives)
                    {
                        CloudDriveStorage s3Storage = new CloudDriveStorage(item.StorageAccount);

                        // List the source objects
                        var files = (item is AccountItem)
                            ? await s3Storage.ListFilesHierarchyAsync(owner, token)
                            : await ((FolderItem)item).Folder.ListFilesHierarchyAsync(owner, token);

                        foreach (var file in files)
                        {
                            if (!skipPlaceholder || !(file is Folder))
                            {
                                result.Add(file is Folder ? new FolderItem((Folder)file) : (ICloudItem)new FileItem((File)file));
                                if (file is File)
                                {
                                    increment++;
                                    // Listed files must carry a length, since .Value throws
                                    // InvalidOperationException on a null one.
                                    incrementSize += (ulong)((File)file).Properties.Length.Value;
                                }
                            }
                        }
                    }

                    // Account items can not be added
                    if (item is AccountItem)
                        continue;

                    // The account item itself is never added, because of the continue above;
                    // folders are added after their contents unless placeholders are skipped.
                    if (!skipPlaceholder)
                        result.Add(item);
                }
                else if (item is FileItem)
                {
                    result.Add(item);

                    increment++;
                    incrementSize += (ulong)item.Size.GetValueOrDefault();
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);

                    increment++;
                    incrementSize += (ulong)((IMountItem)item).MountInfo.Size.GetValueOrDefault();
                }
                else if (item is MountFolderItem)
                {
                    // List this immediate folder and expand it
                    string prefix = ((MountFolderItem)item).MountInfo.Prefix;

                    // A mount folder contributes only the files under its prefix, flattened; the
                    // folder itself is not added.
                    var files = await ((MountFolderItem)item).MountPoint.ListAsync(prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token);
                    foreach(var file in files)
                    {
                        result.Add(file);

                        increment++;
                        incrementSize += (ulong)file.Size.GetValueOrDefault();
                    }
                }

                callback?.Invoke(increment, incrementSize);

                token.ThrowIfCancellationRequested();
            }

            return result;
        }

        /// <summary>
        /// Walks local paths recursively, adding each directory before its contents. Running totals
        /// are passed up through each caller's callback. A true return from any callback makes
        /// every level return null, and paths that cannot be read are logged and left out.
        /// </summary>
        private static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            ulong totalCount = 0;
            ulong totalSize = 0;
            List<System.IO.FileSystemInfo> result = new List<FileSystemInfo>();

            foreach (var item in items)
            {
                try
                {
                    var fi = new System.IO.FileInfo(item);
                    // FileInfo.Attributes also works for directory paths, so one object is enough
                    // to tell the two apart.
                    if ((fi.Attributes & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                    {
                        var di = new System.IO.DirectoryInfo(item);
                        result.Add(di);
                        var children = DiscoverFiles(di.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                        {
                            totalCount += count;
                            totalSize += size;
                            return callback(totalCount, totalSize);
                        });
                        // A null from the recursive call means a stop was requested, so this level
                        // stops too and does not look at the remaining paths.
                        if (children != null)
                            result.AddRange(children);
                        else
                            return null;
                    }
                    else
                    {
                        result.Add(fi);

                        totalCount++;
                        totalSize += (ulong)fi.Length;
                    }
                }
                catch (Exception exc)
                {
                    Log.Exception(exc);
                }
            }

            // A final report is sent even for an empty list; true here also turns the result into
            // null.
            if (callback(totalCount, totalSize))
                return null;

            return result;
        }

        /// <summary>
        /// No URI form is recognised for this account type: the path comes back null and no account
        /// is returned.
        /// </summary>
        public IStorageAccount ParseUri(string value, out string path)
        {
            path = null;
            return null;
        }

        /// <summary>
        /// Only the item's own name, with no path.
        /// </summary>
        public string GetFullName(ICloudItem item)
        {
            return item.Name;
        }

        /// <summary>
        /// Used by CopyMoveAsync to choose between the copy and move calls and the dialog caption;
        /// DropAsync picks it from the drop effect.
        /// </summary>
        internal enum StorageOperationType
        {
            Copy,
            Move
        }
    }
}
