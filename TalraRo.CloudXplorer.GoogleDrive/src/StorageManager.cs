/*
 * Implements the storage-manager contract for Google Drive accounts, exported through MEF as a
 * non-shared part keyed by account type. Capability checks gate commands by item kind and by the
 * read-only flags of the account and the mount point. Path helpers render items as strings, and
 * hand items of other account types to that type's manager, resolved through IoC. Copy, move,
 * delete, upload and download each open a progress dialog and run the work on Task.Run. Every
 * dialog change is marshalled back with SynchronizationContext.Send, and one token, which the
 * dialog or an error prompt can trip, cancels the run. Drag-and-drop methods pick the drop effect
 * and route dropped data to those operations.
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
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Mount;
using TalraRo.CloudXplorer.GoogleDrive.Properties;
using TalraRo.CloudXplorer.GoogleDrive.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using File = TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File;
using IDataObject = System.Windows.Forms.IDataObject;

namespace TalraRo.CloudXplorer.GoogleDrive
{
    /// <summary>
    /// Describes a Google Drive storage manager.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    [Export(typeof(IStorageManager))]
    public class StorageManager : IStorageManager
    {
        /// <summary>
        /// Shell clipboard format names. Drag publishes the first two with a Copy value, so a shell
        /// drop target defaults to copying.
        /// </summary>
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        /// <summary>
        /// Drag adds this format when any dragged item is a mount item. GetDragDropEffects returns
        /// None whenever it is present, so such data can be dragged out of a view but never dropped
        /// onto one.
        /// </summary>
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        /// <summary>
        /// A null item, or any item other than a plain folder or file, such as an account or a
        /// mount item, yields false because the type tests fail. Unlike CanMove, this check never
        /// reads the account's read-only flag.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            return item is FolderItem || item is FileItem;
        }

        /// <summary>
        /// The null guard lets a null item fall through to the type test, which returns false. A
        /// read-only account blocks a move before the item kind is considered.
        /// </summary>
        public bool CanMove(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is FolderItem || item is FileItem;
        }

        /// <summary>
        /// Expects a non-null item, because its account is read first. Mount items follow their
        /// mount point's read-only flag, accounts can never be deleted, and any other item in a
        /// writable account can be.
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
            else if (item is AccountItem)
            {
                return false;
            }

            return !(item is AccountItem);
        }

        /// <summary>
        /// Follows the same rule as CanDelete but has no separate account branch. The final type
        /// test still rejects account items, so this check never offers to rename an account.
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

            return !(item is AccountItem);
        }

        /// <summary>
        /// Returns false only for an item that is both a mount item and a container item; every
        /// other item, null included, returns true. ShowProperties requires this for every item in
        /// the selection.
        /// </summary>
        public bool CanShowProperties(ICloudItem item)
        {
            return !(item is IMountItem && item is ICloudContainerItem);
        }

        /// <summary>
        /// Paired with GetSignature, which returns null. GetDragDropEffects asks the source
        /// account's manager this question before it accepts items from another account type.
        /// </summary>
        public bool SupportsSignatures()
        {
            return false;
        }

        public bool SupportsContainers()
        {
            return false;
        }

        /// <summary>
        /// Unlike most checks, a null item passes: it skips the account test and both type tests
        /// and ends in true. A mount point answers with its own read-only flag, and a mount item
        /// with the flag of the mount point it lives in.
        /// </summary>
        public bool SupportsPaste(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            if (item is IMountPoint)
            {
                return !((IMountPoint)item).IsReadOnly;
            }

            return !(item is IMountItem && ((IMountItem)item).GetMountPoint().IsReadOnly);
        }

        /// <summary>
        /// Mount items can be copied unless they are also containers. Outside mounts, only plain
        /// folders and files qualify, and no read-only test applies.
        /// </summary>
        public bool SupportsCopy(ICloudItem item)
        {
            if (item is IMountItem)
            {
                return !(item is ICloudContainerItem);
            }

            return item is FolderItem || item is FileItem;
        }

        /// <summary>
        /// Cut removes the source, so the same write checks as CanMove apply: a read-only account
        /// blocks it, and mount items defer to their mount point's flag.
        /// </summary>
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

            return item is FolderItem || item is FileItem;
        }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            return false;
        }

        /// <summary>
        /// Folders can be created only at the account root or inside a Google Drive folder, and
        /// never in a read-only account; mount points and mount items are excluded.
        /// </summary>
        public bool CanCreateNewFolder(ICloudItem item)
        {
            if (item != null && item.StorageAccount.IsReadOnly)
            {
                return false;
            }

            return item is AccountItem || item is FolderItem;
        }

        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            return null;
        }

        /// <summary>
        /// Builds the display URI by item kind: the account's base URI, the unescaped URI of a
        /// folder or file, or, for a mount item, its mount point's URI followed by the entry path.
        /// Any other kind reaches the FileItem cast and throws InvalidCastException.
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
            else if (item is FolderItem)
            {
                return Uri.UnescapeDataString(((FolderItem)item).Folder.Uri);
            }
            else if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;
                // The recursive call resolves the mount point's own URI, and the entry path loses
                // its trailing slash. Example: mount point URI base/a.zip with path docs/ gives
                // base/a.zip/docs.
                return string.Format("{0}/{1}", GetUri(mountItem.GetMountPoint()), Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
            }

            return Uri.UnescapeDataString(((FileItem)item).File.Uri);
        }

        /// <summary>
        /// Files are measured against the given parent, or against their own parent when none is
        /// given. Any other blob is treated as a mount blob: with no parent it yields just the
        /// entry's name, otherwise its own relative path.
        /// </summary>
        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            if (item is FileItem)
            {
                return ((FileItem)item).GetRelativePath(parent ?? item.GetParent());
            }
            else
            {
                var mountItem = (MountBlobItem)item;
                if (parent == null)
                {
                    return mountItem.MountInfo.Name;
                }

                return mountItem.GetRelativePath(parent);
            }
        }

        /// <summary>
        /// Only Google Drive folders produce a path; other folder kinds, such as mount folders,
        /// yield null.
        /// </summary>
        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            if (item is FolderItem)
            {
                return ((FolderItem)item).GetRelativePath(parent ?? item.GetParent());
            }

            return null;
        }

        /// <summary>
        /// Items owned by another account type are answered by that type's manager, resolved by
        /// type through IoC. Folder names carry a trailing slash (GetChild builds them as a/b/),
        /// which is trimmed here; the account root shows the Root resource string.
        /// </summary>
        public string GetPath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.StorageAccount.Type != StorageAccountType.GoogleDrive)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);
            }

            if (item is AccountItem)
            {
                return Resources.Root;
            }
            else if (item is FolderItem)
            {
                return ((FolderItem)item).Folder.Properties.Name.TrimEnd('/');
            }
            else if (item is IMountItem)
            {
                return ((IMountItem)item).MountInfo.Path.TrimEnd('/');
            }

            return ((FileItem)item).File.Path;
        }

        /// <summary>
        /// Matches GetPath except for files, which return File.Properties.Name instead of
        /// File.Path. The progress dialogs use this form for their source and target labels.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.StorageAccount.Type != StorageAccountType.GoogleDrive)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetAbsolutePath(item);
            }

            if (item is AccountItem)
            {
                return Resources.Root;
            }
            else if (item is FolderItem)
            {
                return ((FolderItem)item).Folder.Properties.Name.TrimEnd('/');
            }
            else if (item is IMountItem)
            {
                return ((IMountItem)item).MountInfo.Path.TrimEnd('/');
            }

            return ((FileItem)item).File.Properties.Name;
        }

        /// <summary>
        /// Moves each selected item straight into target, folders included as whole units, so no
        /// listing pass runs first. Items are processed in parallel and progress advances one step
        /// per item. On a failure the user is asked whether to continue when several items are
        /// selected, or shown the error when there is only one.
        /// </summary>
        private async Task MoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            // Every item is assumed to share the first item's parent; the relative names and the
            // dialog's source label are all computed against it. An empty array fails here.
            var source = items[0].GetParent();
            var dialog = new OperationsProgressDialog()
                             {
                                 Mode = OperationMode.Preflight,
                                 Action = OperationAction.Moving,
                                 TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                                 SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
                             };

            // The dialog is shown before work starts, so its handle can own the confirmation and
            // error boxes raised later from the worker.
            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();
            // Captured on the calling thread and used without a null check, so the method must be
            // entered where a synchronization context exists. Send blocks the worker until the
            // delegate has run on that context, which keeps every dialog access on one thread.
            var context = SynchronizationContext.Current;

            try
            {
                // The whole operation runs off the calling thread. The token is passed as well, so
                // a cancellation before the task starts makes the awaited task end as cancelled.
                await Task.Run(async () =>
                    {
                        var workItems = new List<ICloudItem>(items);

                        token.Token.ThrowIfCancellationRequested();

                        context.Send((a) =>
                                         {
                                             dialog.Mode = OperationMode.Run;
                                             dialog.ShowsTimeRemaining = true;
                                             dialog.TotalValue = 100;
                                             dialog.TotalCount = (ulong)workItems.Count;
                                             // Folders add zero bytes to the size total; every
                                             // other item is cast to FileItem to read its declared
                                             // length.
                                             dialog.TotalSize = (ulong)workItems.Sum(x => x is FolderItem ? 0 : ((FileItem)x).File.Properties.Length.GetValueOrDefault());
                                         }, null);

                        var itemsSoFar = 0;
                        var sizeSoFar = 0L;

                        // Runs once per item, several at a time. All runs share itemsSoFar and
                        // sizeSoFar and change them only through Interlocked.
                        async Task func(ICloudItem item)
                        {
                            // Folders keep just their name, so a folder lands directly under
                            // target. Files use their path relative to the common source, resolved
                            // through the manager of the item's account type.
                            var relativeName = (item is ICloudFolderItem) ? item.Name : IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetRelativePath((ICloudBlobItem)item, source);

                            context.Send((a) =>
                                             {
                                                 dialog.ItemPath = string.Format("{0}:{1}", source is ICloudContainerItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), relativeName);
                                                 // CompareExchange with 0 and 0 is an atomic read: it
                                                 // writes only when the value is already 0, and then
                                                 // it writes 0, so the counter never changes.
                                                 dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                                 // Integer percentage of items finished; for example,
                                                 // 3 of 8 done gives 300 / 8 = 37.
                                                 dialog.Value = (dialog.Count * 100) / (ulong)workItems.Count;
                                                 dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0L, 0L);

                                                 if (dialog.IsCancelled)
                                                 {
                                                     token.Cancel();
                                                 }
                                             }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                try
                                {
                                    if (item is ICloudFolderItem)
                                    {
                                        var folder = ((FolderItem)item).Folder;
                                        // GetTargetFolder builds the destination under target from
                                        // the relative name. MoveFromAsync moves the source folder
                                        // there and returns the moved folder, or null.
                                        var dest = FileHelper.GetTargetFolder(target, relativeName);

                                        var result = await dest.MoveFromAsync(folder, false);

                                        // Views are told the old item was deleted and that an item
                                        // for the returned folder was created; a null result sends
                                        // no notification.
                                        if (result != null)
                                        {
                                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(result));
                                        }
                                    }
                                    else
                                    {
                                        var dest = FileHelper.GetTargetFile(target, relativeName);

                                        var result = await dest.MoveFromAsync(((FileItem)item).File, false);

                                        if (result != null)
                                        {
                                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(result));
                                        }
                                    }
                                }
                                catch (GoogleDriveStorageException ex)
                                {
                                    Log.Exception(ex);
                                    throw;
                                }

                                // The counters advance here only after a successful move; a failed
                                // move advances them in the handler instead.
                                Interlocked.Increment(ref itemsSoFar);
                                Interlocked.Add(ref sizeSoFar, item.Size.GetValueOrDefault());

                                context.Send((a) =>
                                                 {
                                                     dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                                     dialog.Value = (dialog.Count * 100) / (ulong)workItems.Count;
                                                     dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0L, 0L);

                                                     if (dialog.IsCancelled)
                                                     {
                                                         token.Cancel();
                                                     }
                                                 }, null);
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);

                                // A cancellation ends this item quietly, with no error box and no
                                // change to the counters.
                                if (ExceptionHelper.IsCanceled(exc))
                                {
                                    return;
                                }

                                // The lock lets only one worker show an error prompt at a time.
                                // The token test inside the delegate skips the prompt when an
                                // earlier answer has already cancelled the run.
                                lock (context)
                                {
                                    // With several items the user may continue or stop, and any
                                    // answer but Yes cancels the shared token. With a single item
                                    // there is nothing left to continue, so only an OK box is
                                    // shown.
                                    if (workItems.Count > 1)
                                    {
                                        context.Send((_) =>
                                                         {
                                                             if (token.IsCancellationRequested)
                                                             {
                                                                 return;
                                                             }

                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc), IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item)), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                                             {
                                                                 token.Cancel();
                                                             }

                                                             dialog.ResumeTimer();
                                                             dialog.Mode = OperationMode.Run;
                                                         }, null);

                                        // Once the user has chosen to stop, this throw unwinds the
                                        // worker. ForEachAsync and the outer handler then see the
                                        // cancelled token and close without a further message.
                                        token.Token.ThrowIfCancellationRequested();
                                    }
                                    else
                                    {
                                        context.Send((_) =>
                                                         {
                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);

                                                             dialog.ResumeTimer();
                                                             dialog.Mode = OperationMode.Run;
                                                         }, null);
                                    }
                                }

                                // A failed item still counts as handled, so Count can reach the
                                // total even when some moves fail.
                                Interlocked.Increment(ref itemsSoFar);
                                Interlocked.Add(ref sizeSoFar, item.Size.GetValueOrDefault());
                            }
                        }

                        // TaskHelper.Dop limits how many moves run at once, and the token stops
                        // new items from starting once it is cancelled.
                        await ParallelHelper.ForEachAsync(workItems.AsEnumerable(), TaskHelper.Dop, func, token.Token);
                    }, token.Token);
            }
            catch (Exception x)
            {
                // A cancelled run returns silently; any other error that escapes halts the dialog
                // and shows its message. The finally block runs on both paths.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                dialog.Mode = OperationMode.ErrorsHalted;
                dialog.SuspendTimer();

                TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(x), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Cleanup always happens, whether the run finished, failed or was cancelled.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Copies the selection into target in two passes after DiscoverAsync has expanded folders
        /// into a flat list. Folders are first created one at a time, parents before children, and
        /// their new ids are recorded. Files are then copied in parallel into the folders just
        /// created.
        /// </summary>
        public async Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            var source = items[0].GetParent();
            var dialog = new OperationsProgressDialog()
            {
                Mode = OperationMode.Preflight,
                Action = OperationAction.Copying,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;

            try
            {
                await Task.Run(async () =>
                    {
                        // ListBehavior.None keeps folders in the list, which the creation pass
                        // needs. While the listing runs, each selected item's counts are added to
                        // the dialog totals as a running estimate, and a cancel click stops
                        // discovery.
                        List<ICloudItem> workItems = await DiscoverAsync(handleRef, items, ListBehavior.None, token.Token, (inc, incSize) =>
                        {
                            context.Send((x) =>
                            {
                                dialog.TotalCount += inc;
                                dialog.TotalSize += incSize;

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);
                        });

                        token.Token.ThrowIfCancellationRequested();

                        context.Send((a) =>
                                         {
                                             dialog.Mode = OperationMode.Run;
                                             dialog.ShowsTimeRemaining = true;
                                             dialog.TotalValue = 100;
                                             // Exact totals from the finished list replace the
                                             // running estimate; folders count as items but add no
                                             // bytes.
                                             dialog.TotalCount = (ulong)workItems.Count;
                                             dialog.TotalSize = (ulong)workItems.Sum(x => x is FolderItem ? 0 : ((FileItem)x).File.Properties.Length.GetValueOrDefault());
                                         }, null);

                        var itemsSoFar = 0;
                        var sizeSoFar = 0L;
                        // Captured before the files are separated out, so the percentage covers
                        // the folders created in the first pass as well as the files.
                        var totalItems = workItems.Count;
                        // Maps each created folder to its new id. Target objects are rebuilt from
                        // names every time, so a later Parent must compare equal to the created
                        // Folder for the lookup to find it.
                        var parentIdLookup = new Dictionary<Folder, string>();

                        // Shorter names come first, which puts parents ahead of children: a/ (2
                        // characters) is created before a/b/ (4 characters). This pass is
                        // sequential, so the plain increments below need no Interlocked.
                        foreach (var item in workItems.OfType<FolderItem>().OrderBy(x => x.Folder.Properties.Name.Length))
                        {
                            var relativeName = GetRelativePath(item, source);

                            var targetFolder = FileHelper.GetTargetFolder(target, FileHelper.AdjustFileName(relativeName));

                            // When the parent was created in this run, its id is copied onto the
                            // target's parent, so CreateAsync places the new folder inside that
                            // exact folder.
                            if (targetFolder.Parent != null && parentIdLookup.TryGetValue(targetFolder.Parent, out var parentId))
                            {
                                targetFolder.Parent.Properties.Id = parentId;
                            }

                            // A null result means no folder was created; it then gets no lookup
                            // entry and is not counted.
                            var folder = await targetFolder.CreateAsync(false);

                            if (folder != null)
                            {
                                parentIdLookup[folder] = folder.Properties.Id;

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                                itemsSoFar++;

                                // Progress shows the folder just created, and a cancel click stops
                                // this pass at the next token check.
                                context.Send((_) =>
                                {
                                    dialog.ItemPath = relativeName;
                                    dialog.Count = (ulong)itemsSoFar;

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);
                            }

                            token.Token.ThrowIfCancellationRequested();
                        }

                        // Copies one blob. It runs concurrently with other calls and shares the
                        // counters, the parent-id lookup and the token with them.
                        async Task copyAction(ICloudItem item)
                        {
                            var relativeName = GetRelativePath((ICloudBlobItem)item, source);

                            // Copying into the folder the items came from gives each copy a new
                            // name: report.pdf becomes report - , then the Copy resource text,
                            // then .pdf.
                            if (source.Equals(target))
                            {
                                relativeName = string.Format("{0} - {1}{2}", Path.GetFileNameWithoutExtension(relativeName), Resources.Copy, Path.GetExtension(relativeName));
                            }

                            context.Send((_) =>
                            {
                                dialog.ItemPath = string.Format("{0}:{1}", source is ICloudContainerItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), relativeName);
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                dialog.Value = (dialog.Count * 100) / (ulong)totalItems;
                                dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0L, 0L);

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                try
                                {
                                    var targetFile = FileHelper.GetTargetFile(target, relativeName);

                                    // The same parent-id patch as in the folder pass, so the file
                                    // goes into the folder this run created.
                                    if (targetFile.Parent != null && parentIdLookup.TryGetValue(targetFile.Parent, out var parentId))
                                    {
                                        targetFile.Parent.Properties.Id = parentId;
                                    }

                                    // CopyFromAsync copies the source file to the target location.
                                    // A null result skips the notification, but the item still
                                    // counts as done below.
                                    var result = await targetFile.CopyFromAsync(((FileItem)item).File, false);

                                    if (result != null)
                                    {
                                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(result));
                                    }
                                }
                                catch (GoogleDriveStorageException ex)
                                {
                                    Log.Exception(ex);
                                    throw;
                                }

                                Interlocked.Increment(ref itemsSoFar);
                                Interlocked.Add(ref sizeSoFar, item.Size.GetValueOrDefault());

                                context.Send((a) =>
                                                 {
                                                     dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
                                                     dialog.Value = (dialog.Count * 100) / (ulong)totalItems;
                                                     dialog.Size = (ulong)Interlocked.CompareExchange(ref sizeSoFar, 0L, 0L);

                                                     if (dialog.IsCancelled)
                                                     {
                                                         token.Cancel();
                                                     }
                                                 }, null);
                            }
                            catch (Exception exc)
                            {
                                Log.Exception(exc);

                                if (ExceptionHelper.IsCanceled(exc))
                                {
                                    return;
                                }

                                lock (context)
                                {
                                    // workItems is captured by reference and is reassigned to the
                                    // blob-only list before the parallel pass starts, so this
                                    // count is the number of files being copied.
                                    if (workItems.Count > 1)
                                    {
                                        context.Send((_) =>
                                                         {
                                                             if (token.IsCancellationRequested)
                                                             {
                                                                 return;
                                                             }

                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc), IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item)), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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
                                        context.Send((_) =>
                                                         {
                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(exc), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);

                                                             dialog.ResumeTimer();
                                                             dialog.Mode = OperationMode.Run;
                                                         }, null);
                                    }
                                }

                                Interlocked.Increment(ref itemsSoFar);
                                Interlocked.Add(ref sizeSoFar, item.Size.GetValueOrDefault());
                            }
                        }

                        // Only blob items remain for the parallel pass; the creation pass above
                        // has already handled the folders.
                        workItems = workItems.OfType<ICloudBlobItem>().Cast<ICloudItem>().ToList();

                        await ParallelHelper.ForEachAsync(workItems.AsEnumerable(), TaskHelper.Dop, copyAction, token.Token);
                    }, token.Token);
            }
            catch (Exception x)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                dialog.Mode = OperationMode.ErrorsHalted;
                dialog.SuspendTimer();

                TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(x), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Deletes without dialogs, confirmations or cancellation. Each item that CanDelete accepts
        /// is deleted in parallel and treated as a FileItem. Failures are logged and the remaining
        /// items still run; a null array does nothing.
        /// </summary>
        public async Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            if (items == null)
            {
                return;
            }

            // Indexes rather than items are iterated, and CancellationToken.None means the loop
            // always runs to the end.
            await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, async (idx) =>
            {
                var item = items[idx];

                if (CanDelete(item))
                {
                    var file = ((FileItem)item).File;

                    try
                    {
                        await file.DeleteAsync(allowUndo);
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
        /// Asks for confirmation, deletes every selected item in parallel, then clears the cached
        /// listing of their common parent. The array must hold at least one item, and all items are
        /// taken to share the first item's parent.
        /// </summary>
        public async Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            string query;

            // The question gives the count when several items are selected, otherwise the name of
            // the folder or file.
            if (items.Length > 1)
            {
                query = string.Format(Resources.DeleteMultipleItems, items.Length);
            }
            else
            {
                var item = items[0];

                if (item is FolderItem)
                {
                    query = string.Format(Resources.DeleteFolder, item.Name);
                }
                else
                {
                    query = string.Format(Resources.DeleteFile, item.Name);
                }
            }

            var source = items[0].GetParent();
            var context = SynchronizationContext.Current;
            var dialog = new OperationsProgressDialog()
            {
                Action = OperationAction.Recycling,
                Mode = OperationMode.Preflight,
                DisplaysTargetPath = false,
                SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, source is AccountItem ? Resources.Root : IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source)),
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            try
            {
                await Task.Run(async () =>
                    {
                        // The confirmation is raised from the worker once the dialog is showing.
                        // Any answer but Yes cancels the token, and the next line ends the run
                        // before anything is deleted.
                        context.Send((a) =>
                                         {
                                             if (TaskDialogMessageBox.Show(dialog.Handle, query, global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                                             {
                                                 token.Cancel();
                                             }
                                         }, null);

                        token.Token.ThrowIfCancellationRequested();

                        async Task deleteAction(int index)
                        {
                            var item = items[index];
                            // Folder and file relative paths come from the two GetRelativePath
                            // overloads; any item that is not a folder is cast to FileItem.
                            var relativeName = item is FolderItem
                                                   ? GetRelativePath((ICloudFolderItem)item, source)
                                                   : GetRelativePath((FileItem)item, source);

                            context.Send((a) =>
                                             {
                                                 dialog.ItemPath = string.Format("{0}:{1}", source is AccountItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), relativeName);
                                                 // Value is computed before Count is raised, so it
                                                 // trails by one item: with 4 items, the four starts
                                                 // show 0, 25, 50 and 75.
                                                 dialog.Value = (dialog.Count * 100) / (ulong)items.Length;
                                                 dialog.Size += (ulong)item.Size.GetValueOrDefault();
                                                 dialog.Count++;

                                                 if (dialog.IsCancelled)
                                                 {
                                                     token.Cancel();
                                                 }

                                             }, null);

                            token.Token.ThrowIfCancellationRequested();

                            // The allowUndo flag is passed through to the storage delete of the
                            // folder or file.
                            if (item is FolderItem)
                            {
                                await ((FolderItem)item).Folder.DeleteAsync(allowUndo);
                            }
                            else
                            {
                                await ((FileItem)item).File.DeleteAsync(allowUndo);
                            }

                            NotificationManager.ChangeNotify(item is FileItem ? NotificationEvent.ItemDeleted : NotificationEvent.ItemDeleted, item);
                        }

                        // TaskHelper.Dop sets the degree of parallelism. An exception from any
                        // deletion ends the loop, reaches the handler below and skips the cache
                        // removal.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.Dop, deleteAction, token.Token);

                        // Runs only after every deletion succeeded, so the next listing of the
                        // source is not served from the cache.
                        Cache.Remove(CacheHelper.GetCacheKey(source));
                    }, token.Token);
            }
            catch (Exception x)
            {
                // Cancellation is recognised from the exception itself, which also covers the user
                // declining the confirmation.
                if (ExceptionHelper.IsCanceled(x))
                {
                    return;
                }

                dialog.Mode = OperationMode.ErrorsHalted;
                dialog.SuspendTimer();

                TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(x), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// An account is renamed locally by changing its display name and saving all accounts, and
        /// only that branch returns true. Folders and files are renamed through storage: success is
        /// reported through notifications, errors through a message box, and both outcomes return
        /// false.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // An empty name is rejected the same way as a null one.
            if (string.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }

            if (item is AccountItem)
            {
                ((AccountItem)item).StorageAccount.AccountInfo.DisplayName = newName;

                // Saving runs on the thread pool, so the caller's thread stays free.
                await Task.Run(() => IoC.Resolve<IAccountManager>().Save());

                return true;
            }
            else if (item is FolderItem)
            {
                var folder = ((FolderItem)item).Folder;

                try
                {
                    // On success the old item is reported deleted and an item for the renamed
                    // result created; a null result changes nothing.
                    var fi = await Task.Run(async () => await folder.RenameAsync(newName));

                    if (fi != null)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(fi));
                    }
                }
                catch (Exception ex)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else if (item is FileItem)
            {
                var file = ((FileItem)item).File;

                try
                {
                    var fi = await Task.Run(async () => await file.RenameAsync(newName));

                    if (fi != null)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(fi));
                    }
                }
                catch (Exception ex)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            return false;
        }

        /// <summary>
        /// Uploads one local file into the folder holding targetBlob, by calling the path-array
        /// overload with that parent as target and the blob as the state argument.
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

            return UploadAsync(owner, new[] { item }, targetBlob.GetParent(), behavior, targetBlob);
        }

        /// <summary>
        /// Uploads shell virtual files described by FileGroupDescriptorW descriptors, fetching each
        /// file's bytes from the FileContents format. Folders are created first, parents before
        /// children. Each file is then copied from its COM stream into a temporary file and
        /// uploaded in parallel, with conflicts settled by an overwrite, skip or resume prompt. The
        /// finally block always ends the shell's asynchronous operation.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, IDataObject dataObj, FileDescriptor[] items, ICloudItem target)
        {
            // This path never forces an overwrite, so every conflict goes through the prompt
            // unless the user has remembered a choice.
            var forceOverwrite = false;
            var comDataObj = (System.Runtime.InteropServices.ComTypes.IDataObject)dataObj;
            var context = SynchronizationContext.Current;
            // The drag source's shell item lets the dialog show each file as it appears at its
            // origin.
            var source = DragDropHelper.GetOperationSource(comDataObj);

            var dialog = new OperationsProgressDialog()
            {
                Action = OperationAction.Copying,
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
                        // Remembered prompt answers shared by all parallel workers. They are
                        // written only inside delegates run through context.Send, and workers read
                        // them between prompts.
                        var skipAll = false;
                        var resumeAll = false;
                        var overwriteAll = forceOverwrite;
                        var itemsSoFar = 0L;
                        // Declared sizes of the non-directory descriptors; the total is adjusted
                        // later when a file's copied contents turn out to have another length.
                        var totalBytes = items.Where(x => !x.FileAttributes.HasFlag(FileAttributes.Directory)).Sum(x => x.Size);

                        context.Send((_) =>
                                         {
                                             dialog.Mode = OperationMode.Run;
                                             dialog.ShowsTimeRemaining = true;
                                             dialog.TotalValue = 100;
                                             dialog.TotalCount = (ulong)items.Length;
                                             dialog.TotalSize = (ulong)totalBytes;
                                         }, null);

                        token.Token.ThrowIfCancellationRequested();

                        // Sorting by name length puts each parent folder before its children, so
                        // the folder pass below creates parents first; lindex later is the
                        // descriptor's position among all descriptors, not in this new order.
                        var allDescriptors = DragDropHelper.EnumDescriptors(dataObj.GetData("FileGroupDescriptorW") as MemoryStream).ToArray();
                        items = items.OrderBy(x => x.FileName.Length).ToArray();

                        var parentIdLookup = new Dictionary<Folder, string>();

                        // Directories are created one at a time, in the length order set above,
                        // before any file starts, so each parent's id is in the lookup before its
                        // children need it.
                        foreach (var item in items.Where(x => x.FileAttributes.HasFlag(FileAttributes.Directory)))
                        {
                            var targetFolder = FileHelper.GetTargetFolder(target, item.FileName);

                            if (targetFolder.Parent != null && parentIdLookup.TryGetValue(targetFolder.Parent, out var parentId))
                            {
                                targetFolder.Parent.Properties.Id = parentId;
                            }

                            var folder = await targetFolder.CreateAsync(false);

                            if (folder != null)
                            {
                                parentIdLookup[folder] = folder.Properties.Id;

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                                itemsSoFar++;

                                context.Send((_) =>
                                {
                                    dialog.ItemPath = item.FileName;
                                    dialog.Count = (ulong)itemsSoFar;

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);
                            }

                            token.Token.ThrowIfCancellationRequested();
                        }

                        // ParallelState receives the item count and a callback. The callback shows
                        // the byte figure it is given as Size and as a percentage of totalBytes,
                        // and its return value tells SetProgress callers whether the run was
                        // cancelled.
                        var parallel = new ParallelState(items.Length, bytesUploaded =>
                        {
                            context.Send((_) =>
                            {
                                // Workers may change totalBytes through Interlocked.Add, so it is
                                // read atomically here.
                                var tb = Interlocked.CompareExchange(ref totalBytes, 0, 0);

                                if (tb > 0)
                                {
                                    dialog.TotalSize = (ulong)tb;
                                    // For example, 30,000,000 bytes of 120,000,000 gives 25. A
                                    // zero total leaves Value unchanged and avoids dividing by
                                    // zero.
                                    dialog.Value = (ulong)((bytesUploaded * 100L) / tb);
                                }

                                dialog.Size = (ulong)bytesUploaded;
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            return token.IsCancellationRequested;
                        });

                        async Task copyAction(int idx)
                        {
                            var item = items[idx];

                            // Directories were created in the earlier pass and have no contents to
                            // fetch.
                            if (item.FileAttributes.HasFlag(FileAttributes.Directory))
                            {
                                return;
                            }

                            // AdjustFileName is applied to the descriptor's relative name before
                            // the target file is built.
                            var targetFile = FileHelper.GetTargetFile(target, FileHelper.AdjustFileName(item.FileName));

                            if (targetFile.Parent != null && parentIdLookup.TryGetValue(targetFile.Parent, out var parentId))
                            {
                                targetFile.Parent.Properties.Id = parentId;
                            }

                            context.Send((a) =>
                                             {
                                                 // The dialog's item is rebuilt from the drag source
                                                 // and the relative name, and the target label shows
                                                 // the file's path under target.
                                                 dialog.Item = DragDropHelper.CreateShellItemFromRelativeName(source, item.FileName);
                                                 dialog.TargetPath = string.Format("{0}:{1}", target.Name, GetRelativePath(new FileItem(targetFile), target));

                                                 var tb = Interlocked.CompareExchange(ref totalBytes, 0, 0);
                                                 if (tb > 0)
                                                 {
                                                     dialog.TotalSize = (ulong)tb;
                                                     dialog.Value = (ulong)(parallel.TotalBytes * 100L / tb);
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
                                // Each "FileContents" entry is fetched by lindex, the item's
                                // position in the descriptor array.
                                const string ContentsFormat = "FileContents";
                                var formatEtc = new FORMATETC
                                                    {
                                                        cfFormat = (short)DataFormats.GetFormat(ContentsFormat).Id,
                                                        dwAspect = DVASPECT.DVASPECT_CONTENT,
                                                        lindex = Array.FindIndex(allDescriptors, d => d.FileName == item.FileName),
                                                        tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                                                    };

                                // GetData fills medium, and the receiver owns it afterwards, so
                                // ReleaseStgMedium in the outer finally frees it on every path.
                                comDataObj.GetData(ref formatEtc, out var medium);

                                try
                                {
                                    // Only a global-memory or stream medium is accepted; anything
                                    // else fails this file.
                                    if (!medium.tymed.HasFlag(TYMED.TYMED_HGLOBAL) && !medium.tymed.HasFlag(TYMED.TYMED_ISTREAM))
                                    {
                                        throw new ApplicationException("Unknown storage medium.");
                                    }

                                    // The contents are copied into a fresh temporary file.
                                    // FileShare.Read lets PutAsync reopen it by name while this
                                    // handle stays open, and the finally block closes and deletes
                                    // it.
                                    var stream = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, System.IO.FileShare.Read);
                                    var stm = DragDropHelper.GetStream(medium);

                                    try
                                    {
                                        var buffer = new byte[65536]; // 64 kB
                                        // An unmanaged int into which IStream.Read writes the
                                        // number of bytes actually read; the inner finally frees
                                        // it.
                                        var pcbRead = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(int)));

                                        try
                                        {
                                            int bytesRead;

                                            do
                                            {
                                                // Reading stops at the first short read. Example:
                                                // 150,000 bytes arrive as 65,536, 65,536 and 18,928,
                                                // and the last read ends the loop; a size that is an
                                                // exact multiple ends with a read of 0.
                                                stm.Read(buffer, buffer.Length, pcbRead);

                                                bytesRead = Marshal.ReadInt32(pcbRead);

                                                if (bytesRead > 0)
                                                {
                                                    await stream.WriteAsync(buffer, 0, bytesRead);
                                                }
                                            }
                                            while (bytesRead >= buffer.Length);
                                        }
                                        finally
                                        {
                                            Marshal.FreeCoTaskMem(pcbRead);
                                        }

                                        await stream.FlushAsync();

                                        stream.Position = 0;

                                        // When the real length differs from the declared size, the
                                        // difference adjusts the shared total: a declared 0 with
                                        // an actual 4,096 adds 4,096.
                                        if (item.Size != stream.Length)
                                        {
                                            Interlocked.Add(ref totalBytes, stream.Length - item.Size);
                                        }

                                        // promptToResume is true only when no remembered overwrite
                                        // or resume answer applies.
                                        var resume = false;
                                        var promptToResume = !overwriteAll && !resumeAll;

                                        // Repeats the upload after a conflict answer until it
                                        // succeeds, the file is skipped, the run is cancelled or
                                        // an error other than a conflict escapes.
                                        while (true)
                                        {
                                            try
                                            {
                                                // The content type is taken from the temporary
                                                // file's name.
                                                targetFile.Properties.MimeType = ContentTypeManager.GetContentType(stream.Name);

                                                // Each progress report records this file's bytes
                                                // under its index in the shared ParallelState, and
                                                // the returned file replaces targetFile for the
                                                // notification.
                                                targetFile = await targetFile.PutAsync(stream.Name, stream.Length, promptToResume, resume || resumeAll, x => parallel.SetProgress(idx, x));

                                                Interlocked.Increment(ref itemsSoFar);

                                                if (targetFile != null)
                                                {
                                                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));
                                                }

                                                break;
                                            }
                                            catch (GoogleDriveStorageException x)
                                            {
                                                Log.Exception(x);

                                                // Only an HTTP 409 Conflict leads to the prompt;
                                                // every other storage error goes to the per-file
                                                // handler below.
                                                if (x.HttpErrorCode != 409)
                                                {
                                                    throw;
                                                }

                                                var skip = false;

                                                if (!skipAll)
                                                {
                                                    // The lock keeps prompts one at a time. Inside it
                                                    // the flags are checked again, because another
                                                    // worker may have set a remembered answer or
                                                    // cancelled while this one waited.
                                                    lock (context)
                                                    {
                                                        context.Send((_) =>
                                                        {
                                                            if (token.IsCancellationRequested || overwriteAll || skipAll || resumeAll)
                                                            {
                                                                return;
                                                            }

                                                            var overwrite = false;

                                                            // The answers map as follows: Cancel stops the run,
                                                            // Ignore skips this file, No retries with resume and
                                                            // OK retries as an overwrite.
                                                            var result = TaskDialogHelper.RequestOverwriteItem(dialog.Handle, item.FileName, false, out var remember);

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

                                                            // A remembered answer sets all three shared flags at
                                                            // once, so at most the chosen one is true. Ignore
                                                            // with remember sets skipAll and clears overwriteAll
                                                            // and resumeAll.
                                                            if (remember)
                                                            {
                                                                skipAll = skip;
                                                                overwriteAll = overwrite;
                                                                resumeAll = resume;
                                                            }

                                                        }, null);
                                                    }

                                                    token.Token.ThrowIfCancellationRequested();
                                                }

                                                // A skipped file is counted and reported as fully
                                                // transferred, so the percentage can still reach
                                                // 100.
                                                if (skip || skipAll)
                                                {
                                                    Interlocked.Increment(ref itemsSoFar);

                                                    if (parallel.SetProgress(idx, stream.Length))
                                                    {
                                                        token.Cancel();
                                                    }

                                                    return;
                                                }

                                                // Retries after an answer no longer ask PutAsync to
                                                // prompt about resuming.
                                                promptToResume = false;
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // The COM stream is released, then the temporary file is
                                        // closed and deleted, whether the upload succeeded or
                                        // failed.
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
                                    DragDropHelper.ReleaseStgMedium(ref medium);
                                }
                            }
                            catch (Exception x)
                            {
                                Log.Exception(x);

                                // A cancellation from any source cancels the shared token and
                                // rethrows, so all other workers stop as well.
                                if (ExceptionHelper.IsCanceled(x))
                                {
                                    token.Cancel();
                                    token.Token.ThrowIfCancellationRequested();
                                }

                                // With several files the user may continue past the failure, which
                                // names the target path. With one file the error is rethrown to
                                // the outer handler, which shows it.
                                if (items.Length > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send((a) =>
                                                         {
                                                             if (token.IsCancellationRequested)
                                                             {
                                                                 return;
                                                             }

                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(x), targetFile.Path), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                                                             {
                                                                 token.Cancel();
                                                             }

                                                             dialog.ResumeTimer();
                                                             dialog.Mode = OperationMode.Run;
                                                         }, null);

                                        token.Token.ThrowIfCancellationRequested();
                                    }

                                    // A file the user chose to continue past counts as done with
                                    // its declared size.
                                    Interlocked.Increment(ref itemsSoFar);
                                    parallel.SetProgress(idx, item.Size);
                                }
                                else
                                {
                                    throw;
                                }
                            }
                        }

                        // TaskHelper.UploadDop limits how many files are read and uploaded at
                        // once.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, items.Length), TaskHelper.UploadDop, copyAction, token.Token);
                    }, token.Token);
            }
            catch (Exception x)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                dialog.Mode = OperationMode.ErrorsHalted;
                dialog.SuspendTimer();

                TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(x), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // On every exit, including cancellation and errors, the drag source is told the
                // asynchronous operation has ended, with result 0 and a Copy effect.
                var asyncOp = DragDropHelper.GetAsync(dataObj);

                if(asyncOp != null)
                {
                    asyncOp.EndOperation(0, IntPtr.Zero, DragDropEffects.Copy);
                }

                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        internal enum StorageOperationType
        {
            Copy,
            Move
        }

        /// <summary>
        /// Expands local paths recursively into files and directories. Files add to the running
        /// count and size; directories are added, then their entries are listed and expanded. The
        /// callback gets the running totals and returns true to cancel, in which case null is
        /// returned and passed up through every level. A failure on one path is logged and the
        /// remaining paths continue.
        /// </summary>
        private static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            var totalCount = 0UL;
            var totalSize = 0UL;

            var result = new List<FileSystemInfo>();

            foreach (var idx in items)
            {
                try
                {
                    var fileInfo = new FileInfo(idx);

                    // FileInfo.Attributes is -1 for a path that does not exist, so the positive
                    // test accepts only existing paths that are not directories; everything else
                    // is treated as a directory.
                    if ((int)fileInfo.Attributes > 0 && !fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        result.Add(fileInfo);

                        totalCount++;
                        totalSize += (ulong)fileInfo.Length;
                    }
                    else
                    {
                        var dirInfo = new DirectoryInfo(idx);
                        result.Add(dirInfo);

                        // Totals reported by the sub-level are added into this level's totals
                        // before being passed on. They only feed the preflight estimate, because
                        // UploadAsync recomputes its totals from the returned list.
                        var subList = DiscoverFiles(dirInfo.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                        {
                            totalCount += count;
                            totalSize += size;

                            return callback(totalCount, totalSize);
                        });

                        if (subList != null)
                        {
                            result.AddRange(subList);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch (Exception x)
                {
                    Log.Exception(x);
                }
            }

            // Reports this level's totals once more at the end, and a true answer discards the
            // whole result.
            if (callback(totalCount, totalSize))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Uploads local files and folders: folders are created first, parents before children,
        /// then files upload in parallel with conflict prompts. Without the Asynchronous flag, the
        /// caller's thread waits in a message-pumping loop until the work finishes; with it, the
        /// task is awaited. With Move, each local file is deleted through the shell after its
        /// upload.
        /// </summary>
        public async Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state)
        {
            // ForceOverwrite starts with overwriting already remembered, so a conflict retries
            // without a prompt.
            var forceOverwrite = behavior.HasFlag(UploadBehavior.ForceOverwrite);
            var context = SynchronizationContext.Current;

            // Only the synchronous mode creates the event; the worker sets it when it finishes, so
            // the waiting loop below can end.
            var @event = behavior.HasFlag(UploadBehavior.Asynchronous) ? null : new ManualResetEvent(false);

            var dialog = new OperationsProgressDialog()
            {
                Action = OperationAction.Copying,
                Mode = OperationMode.Preflight,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = Path.GetDirectoryName(items[0]),
            };

            dialog.ResetTimer();
            dialog.ShowDialog(new Win32Window(owner));

            var token = new CancellationTokenSource();

            // Progress hook for DiscoverFiles: it shows the running totals and reports whether the
            // run has been cancelled.
            Func<ulong, ulong, bool> estimate = (totalCount, totalSize) =>
            {
                context.Send(_ =>
                {
                    dialog.TotalCount = totalCount;
                    dialog.TotalSize = totalSize;

                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);

                return token.IsCancellationRequested;
            };

            try
            {
                async Task upload()
                {
                    try
                    {
                        var skipAll = false;
                        var resumeAll = false;
                        var overwriteAll = forceOverwrite;
                        // Trailing separators are trimmed first, so a selected folder is named
                        // relative to its own parent: C:\x\y\ gives C:\x, and files inside it get
                        // names that start with y\.
                        var parentDirectory = Path.GetDirectoryName(items[0].TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                        // DiscoverFiles returns null only after estimate has reported a
                        // cancellation, so the token check on the next line stops the run before a
                        // null list is used.
                        var workItems = DiscoverFiles(items, estimate);

                        token.Token.ThrowIfCancellationRequested();

                        var itemsSoFar = 0L;
                        // Only files have a byte length; directories add nothing to the total.
                        var totalBytes = workItems.OfType<FileInfo>().Sum(x => x.Length);

                        context.Send(a =>
                        {
                            dialog.Mode = OperationMode.Run;
                            dialog.ShowsTimeRemaining = true;
                            dialog.TotalValue = 100L;
                            dialog.TotalCount = (ulong)workItems.Count;
                            dialog.TotalSize = (ulong)totalBytes;
                        }, null);

                        var parentIdLookup = new Dictionary<Folder, string>();

                        // Shorter full paths come first, which puts each parent folder ahead of
                        // its children. This pass is sequential, so plain increments are enough.
                        foreach (var item in workItems.OfType<DirectoryInfo>().OrderBy(x => x.FullName.Length))
                        {
                            var relativeName = FileHelper.GetRelativePath(item, parentDirectory);

                            var targetFolder = FileHelper.GetTargetFolder(target, FileHelper.AdjustFileName(relativeName));

                            if (targetFolder.Parent != null && parentIdLookup.TryGetValue(targetFolder.Parent, out var parentId))
                            {
                                targetFolder.Parent.Properties.Id = parentId;
                            }

                            var folder = await targetFolder.CreateAsync(false);

                            if (folder != null)
                            {
                                parentIdLookup[folder] = folder.Properties.Id;

                                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));

                                itemsSoFar++;

                                context.Send((_) =>
                                {
                                    dialog.ItemPath = relativeName;
                                    dialog.Count = (ulong)itemsSoFar;

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);
                            }

                            token.Token.ThrowIfCancellationRequested();
                        }

                        // From here on workItems holds only files. uploadAction indexes into this
                        // list, so the ParallelState count and the loop range match it.
                        workItems = workItems.OfType<FileInfo>().Cast<FileSystemInfo>().ToList();

                        var parallel = new ParallelState(workItems.Count, (completed) =>
                        {
                            context.Send((_) =>
                            {
                                if (totalBytes > 0)
                                {
                                    dialog.Value = (ulong)((completed * 100L) / totalBytes);
                                }

                                dialog.Size = (ulong)completed;
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0L, 0L);

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            return token.IsCancellationRequested;
                        });

                        async Task uploadAction(int idx)
                        {
                            var fi = workItems[idx];
                            // The path relative to the common parent folder decides where the file
                            // lands beneath target.
                            var relativeName = FileHelper.GetRelativePath(fi, parentDirectory);
                            var targetFile = FileHelper.GetTargetFile(target, FileHelper.AdjustFileName(relativeName));

                            if (targetFile.Parent != null && parentIdLookup.TryGetValue(targetFile.Parent, out var parentId))
                            {
                                targetFile.Parent.Properties.Id = parentId;
                            }

                            // The label shows the local path being uploaded, and the percentage is
                            // recomputed from the bytes recorded so far.
                            context.Send((a) =>
                                             {
                                                 dialog.ItemPath = fi.FullName;

                                                 if (totalBytes > 0)
                                                 {
                                                     dialog.Value = (ulong)((parallel.TotalBytes * 100L) / totalBytes);
                                                 }

                                                 dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0L, 0L);

                                                 if (dialog.IsCancelled)
                                                 {
                                                     token.Cancel();
                                                 }
                                             }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                var source = fi.FullName;
                                var resume = false;
                                var promptToResume = !overwriteAll && !resumeAll;

                                while (true)
                                {
                                    try
                                    {
                                        targetFile.Properties.MimeType = ContentTypeManager.GetContentType(fi.Name);

                                        // The local file is uploaded by path together with its
                                        // length, and progress goes to this index in
                                        // ParallelState.
                                        targetFile = await targetFile.PutAsync(source, ((FileInfo)fi).Length, promptToResume, resume || resumeAll, x => parallel.SetProgress(idx, x));

                                        // For a move, the local file is deleted through the shell
                                        // only after its upload call has returned.
                                        if (behavior.HasFlag(UploadBehavior.Move))
                                        {
                                            ShellFileOperationHelper.DeleteFiles(owner, new[] { fi.FullName }, true, true);
                                        }

                                        if (targetFile != null)
                                        {
                                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FileItem(targetFile));
                                        }

                                        break;
                                    }
                                    catch (GoogleDriveStorageException x)
                                    {
                                        Log.Exception(x);

                                        // Only an HTTP 409 Conflict leads to the overwrite prompt;
                                        // any other error goes to the per-file handler.
                                        if (x.HttpErrorCode != 409)
                                        {
                                            throw;
                                        }

                                        var skip = false;

                                        if (!skipAll)
                                        {
                                            lock (context)
                                            {
                                                context.Send((_) =>
                                                {
                                                    if (token.IsCancellationRequested || overwriteAll || skipAll || resumeAll)
                                                    {
                                                        return;
                                                    }

                                                    var overwrite = false;

                                                    // The answers map as in the virtual-file upload:
                                                    // Cancel stops, Ignore skips, No resumes and OK
                                                    // overwrites. The relative name identifies the file
                                                    // in the prompt.
                                                    var result = TaskDialogHelper.RequestOverwriteItem(dialog.Handle, relativeName, false, out var remember);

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

                                                    if (remember)
                                                    {
                                                        skipAll = skip;
                                                        overwriteAll = overwrite;
                                                        resumeAll = resume;
                                                    }
                                                }, null);
                                            }

                                            token.Token.ThrowIfCancellationRequested();
                                        }

                                        // A skipped file counts as done with its full length, so
                                        // Count and Value still reach their totals.
                                        if (skip || skipAll)
                                        {
                                            Interlocked.Increment(ref itemsSoFar);

                                            if (parallel.SetProgress(idx, ((FileInfo)fi).Length))
                                            {
                                                token.Cancel();
                                            }

                                            return;
                                        }

                                        promptToResume = false;
                                    }
                                }
                            }
                            catch (Exception x)
                            {
                                Log.Exception(x);

                                // A cancelled file ends quietly; the shared token decides whether
                                // the other files continue.
                                if (ExceptionHelper.IsCanceled(x))
                                {
                                    return;
                                }

                                // With several files the user may continue; with one, the error is
                                // rethrown to the outer handler.
                                if (workItems.Count > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send((a) =>
                                                         {
                                                             if (token.IsCancellationRequested)
                                                             {
                                                                 return;
                                                             }

                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(x), relativeName), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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

                            // Reached after a successful upload, or after the user chose to
                            // continue past a failure; both cases count the file as complete.
                            Interlocked.Increment(ref itemsSoFar);
                            parallel.SetProgress(idx, ((FileInfo)fi).Length);
                        }

                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.UploadDop, uploadAction, token.Token);
                    }
                    finally
                    {
                        // The event is set on every exit, errors included, so the synchronous wait
                        // cannot hang on a failed upload.
                        if(@event != null)
                        {
                            @event.Set();
                        }
                    }
                };

                // Started on the thread pool; in asynchronous mode it is awaited below.
                var task = Task.Run(upload, token.Token);

                if (@event != null)
                {
                    // Waits in 250 ms slices and pumps window messages between them, so the
                    // progress dialog keeps painting and responding while the caller's thread is
                    // held here.
                    while (WaitHandle.WaitAny(new[] { @event }, TimeSpan.FromMilliseconds(250)) == WaitHandle.WaitTimeout)
                    {
                        Application.DoEvents();
                    }

                    @event.Dispose();
                    @event = null;
                }
                else
                {
                    // Awaiting the task lets an error that escapes reach the catch below.
                    await task;
                }
            }
            catch (Exception x)
            {
                if (token.IsCancellationRequested)
                {
                    return;
                }

                dialog.Mode = OperationMode.ErrorsHalted;
                dialog.SuspendTimer();

                TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(x), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Writes one blob's bytes into the caller's stream. Byte counts are ignored: the callback
        /// is only asked whether to abort, and a null callback never aborts. Mount items download
        /// through a progress wrapper, Google Docs are exported and other files are fetched as they
        /// are.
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

            Func<long, bool> func = _ => callback != null && callback();

            if (item is IMountItem)
            {
                using (var wrapper = new ProgressAwareStream(stream, func))
                {
                    await ((IMountItem)item).DownloadAsync(wrapper);
                }
                return;
            }

            var file = ((FileItem)item).File;

            // Native Google Docs are exported rather than fetched as stored bytes.
            if (file.Properties.IsGoogleDoc)
            {
                await file.ExportAsync(stream, func);
            }
            else
            {
                await file.GetAsync(stream, func);
            }
        }

        /// <summary>
        /// Downloads the selection into the local folder target. DiscoverAsync expands folders with
        /// SkipPlaceholders, so only files remain, and each is written to a .download side file
        /// that is renamed into place once complete. Returns true when every file was handled, and
        /// false after a cancellation or after an error that stopped the run.
        /// </summary>
        public async Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state)
        {
            var context = SynchronizationContext.Current;
            var source = items[0].GetParent();
            var dialog = new OperationsProgressDialog()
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
                        // Overwrite replaces every existing local file without asking.
                        var forceOverwrite = behavior.HasFlag(DownloadBehavior.Overwrite);
                        var skipAll = false;
                        var overwriteAll = forceOverwrite;
                        var workItems = await this.DiscoverAsync(handleRef, items, ListBehavior.SkipPlaceholders, token.Token, (inc, incSize) =>
                        {
                            context.Send((x) =>
                            {
                                dialog.TotalCount += inc;
                                dialog.TotalSize += incSize;

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);
                        });

                        token.Token.ThrowIfCancellationRequested();
                        // Total bytes are summed from the declared sizes of the discovered files
                        // and are used for the percentage.
                        long itemsSoFar = 0, totalBytes = workItems.Sum(x => x.Size.GetValueOrDefault());

                        context.Send((_) =>
                        {
                            dialog.Mode = OperationMode.Run;
                            dialog.ShowsTimeRemaining = true;
                            dialog.TotalValue = 100;
                        }, null);

                        // The callback shows the bytes recorded so far as Size and as a percentage
                        // of totalBytes, and reports cancellation back to SetProgress callers.
                        var parallel = new ParallelState(items.Length, (completed) =>
                        {
                            context.Send((_) =>
                            {
                                if (totalBytes > 0)
                                {
                                    dialog.Value = (ulong)(completed * 100L / totalBytes);
                                }

                                dialog.Size = (ulong)completed;
                                dialog.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0L, 0L);

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);

                            return token.IsCancellationRequested;
                        });

                        async Task copyAction(int idx)
                        {
                            var item = workItems[idx];
                            var relativeName = GetRelativePath((ICloudBlobItem)item, source);
                            // AdjustLocalFileName turns the relative name into a local file name
                            // before it is joined to the target folder.
                            var targetFileName = Path.Combine(target, FileHelper.AdjustLocalFileName(relativeName));

                            if (item is FileItem)
                            {
                                var file = ((FileItem)item).File;

                                // An exported Google Doc gets the extension that matches its MIME
                                // type unless its name already ends with it, compared without
                                // regard to case. For example, a name Notes whose MIME type maps
                                // to .ext becomes Notes.ext.
                                if (file.Properties.IsGoogleDoc && !string.IsNullOrEmpty(file.Properties.MimeType))
                                {
                                    var extension = global::TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File.GetExtension(file.Properties.MimeType);

                                    if (!string.IsNullOrEmpty(extension) && !targetFileName.EndsWith(extension, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        targetFileName += extension;
                                    }
                                }
                            }

                            context.Send((_) =>
                                             {
                                                 // Mount entries are labelled with their mount
                                                 // point's name and path; other files with the
                                                 // shortened source folder name and the relative
                                                 // path.
                                                 if (item is IMountItem)
                                                 {
                                                     dialog.ItemPath = string.Format("{0}:{1}", ((IMountItem)item).GetMountPoint().Name, GetPath(item));
                                                 }
                                                 else
                                                 {
                                                     dialog.ItemPath = string.Format("{0}:{1}", FormatHelper.FormatEllipsis(source.Name, 10), relativeName);
                                                 }

                                                 if (totalBytes > 0)
                                                 {
                                                     dialog.Value = (ulong)(parallel.TotalBytes * 100L / totalBytes);
                                                 }

                                                 if (dialog.IsCancelled)
                                                 {
                                                     token.Cancel();
                                                 }
                                             }, null);

                            token.Token.ThrowIfCancellationRequested();

                            try
                            {
                                // Creates the chain of local folders that a nested relative name
                                // needs.
                                Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));

                                var fi = new FileInfo(targetFileName);

                                // The prompt appears only for an existing file, and only when
                                // overwriting has been neither forced nor remembered.
                                if (!overwriteAll && fi.Exists)
                                {
                                    var skip = false;

                                    if (!skipAll)
                                    {
                                        lock (context)
                                        {
                                            context.Send((_) =>
                                            {
                                                if (skipAll || overwriteAll || token.IsCancellationRequested)
                                                {
                                                    return;
                                                }

                                                // Cancel stops the run, Ignore skips this file, and
                                                // any other answer leaves skip false, so the file is
                                                // overwritten.
                                                var result = TaskDialogHelper.RequestOverwriteFile(dialog.Handle, targetFileName, out var remember);

                                                switch (result)
                                                {
                                                    case DialogResult.Cancel:
                                                        token.Cancel();
                                                        break;

                                                    case DialogResult.Ignore:
                                                        skip = true;
                                                        break;
                                                }

                                                // A remembered answer sets exactly one of the two
                                                // shared flags: skipping sets skipAll, overwriting
                                                // sets overwriteAll.
                                                skipAll = skip && remember;
                                                overwriteAll = !skip && remember;
                                            }, null);
                                        }

                                        token.Token.ThrowIfCancellationRequested();
                                    }

                                    if (skip || skipAll)
                                    {
                                        Interlocked.Increment(ref itemsSoFar);

                                        if (parallel.SetProgress(idx, item.Size.GetValueOrDefault()))
                                        {
                                            token.Cancel();
                                        }

                                        return;
                                    }
                                }

                                // Writing into a side file leaves an existing target untouched
                                // until the new content is complete. The share flags let other
                                // handles read, write or delete the side file meanwhile.
                                using (var tempFile = new FileStream(targetFileName + ".download", FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read | FileShare.Write | FileShare.Delete))
                                {
                                    // A longer side file left by an earlier download is cut to this item's size;
                                    // the blocks a resumed download keeps all lie within it.
                                    tempFile.SetLength(Math.Min(tempFile.Length, item.Size.GetValueOrDefault()));

                                    // Google Docs are exported and other files fetched; both
                                    // report their bytes under this index in ParallelState.
                                    if (item is FileItem)
                                    {
                                        var file = ((FileItem)item).File;

                                        if (file.Properties.IsGoogleDoc)
                                        {
                                            await file.ExportAsync(tempFile, (bytesDownloaded) => parallel.SetProgress(idx, bytesDownloaded));
                                        }
                                        else
                                        {
                                            await file.GetAsync(tempFile, (bytesDownloaded) => parallel.SetProgress(idx, bytesDownloaded));
                                        }
                                    }
                                    else if (item is MountBlobItem)
                                    {
                                        // Mount entries write through a ProgressAwareStream, so
                                        // their bytes are reported the same way.
                                        var mountItem = (MountBlobItem)item;

                                        using (var wrapper = new ProgressAwareStream(tempFile, (bytesDownloaded) => parallel.SetProgress(idx, bytesDownloaded)))
                                        {
                                            await mountItem.DownloadAsync(wrapper);
                                        }
                                    }
                                }

                                // fi was read before the download. An existing target is deleted
                                // so the completed side file can take its name, and the new file's
                                // timestamp is then set to the item's last change.
                                if (fi.Exists)
                                {
                                    FileHelper.Delete(targetFileName);
                                }

                                System.IO.File.Move(targetFileName + ".download", targetFileName);
                                FileHelper.SetFileTimes(targetFileName, item.LastModifiedUtc);
                            }
                            catch (Exception x)
                            {
                                Log.Exception(x);

                                if (ExceptionHelper.IsCanceled(x))
                                {
                                    token.Cancel();
                                    token.Token.ThrowIfCancellationRequested();
                                }

                                // With IgnoreErrors, a failed file leaves an empty file with the
                                // same name, and the run continues without a prompt.
                                if (behavior.HasFlag(DownloadBehavior.IgnoreErrors))
                                {
                                    System.IO.File.Create(targetFileName).Close();
                                }
                                else if (workItems.Count > 1)
                                {
                                    lock (context)
                                    {
                                        context.Send((a) =>
                                                         {
                                                             if (token.IsCancellationRequested)
                                                             {
                                                                 return;
                                                             }

                                                             dialog.Mode = OperationMode.ErrorsHalted;
                                                             dialog.SuspendTimer();

                                                             if (TaskDialogMessageBox.Show(dialog.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(x), relativeName), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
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

                            // Downloaded, overwritten and continued-past files all count as
                            // complete with their declared size.
                            Interlocked.Increment(ref itemsSoFar);
                            parallel.SetProgress(idx, item.Size.GetValueOrDefault());
                        }

                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.DownloadDop, copyAction, token.Token);
                    }, token.Token);

                // Reached only after all files have been processed.
                return true;
            }
            catch (Exception x)
            {
                if (token.IsCancellationRequested)
                {
                    return false;
                }

                dialog.Mode = OperationMode.ErrorsHalted;
                dialog.SuspendTimer();

                TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(x), global::TalraRo.CloudXplorer.GoogleDrive.Properties.Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// Opens one properties window for the selection, chosen by the kinds of item in it. A null
        /// or empty selection opens nothing, and so does any selection containing an item that
        /// CanShowProperties refuses.
        /// </summary>
        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if (items == null)
            {
                return;
            }

            if (items.Length == 0)
            {
                return;
            }

            if (items.All(x => this.CanShowProperties(x)))
            {
                // Only the first item is checked for an account; its details form edits the
                // account's settings.
                if (items[0] is AccountItem accountItem)
                {
                    var form = new AccountDetailsForm(accountItem.StorageAccount.AccountInfo)
                    {
                        ShowInTaskbar = true
                    };

                    // On OK, the edited model becomes a new account record that replaces the old
                    // one in the account manager, and views are told the account item was
                    // replaced.
                    form.FormClosed += (sender, e) =>
                    {
                        if (form.DialogResult == DialogResult.OK)
                        {
                            var account = form.Controller.Model.ToStorageAccountInfo();

                            if (account != null)
                            {
                                var newAccount = new StorageAccount(account, StorageAccountType.GoogleDrive);
                                IoC.Resolve<IAccountManager>().Update((StorageAccount)accountItem.StorageAccount, newAccount);

                                NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, accountItem, new AccountItem(newAccount));
                            }
                        }
                    };

                    FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
                }
                else if (items.Any(x => x is IMountItem))
                {
                    // Precedence: any mount item selects the mount form, otherwise any folder
                    // selects the folder form, otherwise the file form opens when all items are
                    // files. Any other mix opens nothing.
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
        }

        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
            // Google Drive doesn't have Buckets, or Containers.
        }

        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            // The form receives the parent and performs the creation itself.
            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
        }

        /// <summary>
        /// Decides the drop effect for data dragged over target. Read-only targets, download-only
        /// data and unknown formats give None. Internal item arrays are checked for account
        /// compatibility and for a folder being dropped into itself. Local file paths are always
        /// accepted, and virtual files only when their source supports asynchronous transfer.
        /// </summary>
        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowed, ICloudItem target, int keyState)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (target == null)
            {
                return DragDropEffects.None;
            }

            // A read-only account, mount point or mount location refuses every drop.
            if (target.StorageAccount.IsReadOnly)
            {
                return DragDropEffects.None;
            }

            if (target is IMountPoint && ((IMountPoint)target).IsReadOnly)
            {
                return DragDropEffects.None;
            }

            if (target is IMountItem && ((IMountItem)target).GetMountPoint().IsReadOnly)
            {
                return DragDropEffects.None;
            }

            // Data that Drag marked as download-only is never accepted here.
            if (data.GetDataPresent(CFSTR_DOWNLOADONLY))
            {
                return DragDropEffects.None;
            }

            if (data.GetDataPresent(typeof(ICloudItem[])))
            {
                // A missing or empty item array refuses the drop.
                if (data.GetData(typeof(ICloudItem[])) is ICloudItem[] items && items.Length > 0)
                {
                    var storageAccount = items[0].StorageAccount;

                    // Items from another account type are accepted only when their manager
                    // supports signatures and none of them is a container or a mount item.
                    if (target.StorageAccount.Type != storageAccount.Type)
                    {
                        if (!IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).SupportsSignatures() ||
                            items.Any(x => x is ICloudContainerItem) || items.Any(x => x is IMountItem))
                        {
                            return DragDropEffects.None;
                        }
                    }
                    else if (target.StorageAccount.Equals(storageAccount))
                    {
                        // Dropping onto the folder the items already live in is allowed only when
                        // every item is a blob; any folder in the selection refuses the drop.
                        if (target.Equals(items[0].GetParent()))
                        {
                            if (items.Any(x => !(x is ICloudBlobItem)))
                            {
                                return DragDropEffects.None;
                            }
                        }

                        // Collects target and all its ancestors; a folder found in this chain
                        // would be placed inside itself or one of its descendants. Example:
                        // dragging a/ onto a/b/ finds a/ in the chain and returns None.
                        var children = new List<ICloudItem>() { target };

                        var parent = target.GetParent();

                        while (parent != null)
                        {
                            children.Add(parent);

                            parent = parent.GetParent();
                        }

                        foreach (var item in items)
                        {
                            // Items that do not derive from StorageItemBase are refused.
                            if (!(item is StorageItemBase))
                            {
                                return DragDropEffects.None;
                            }

                            if (!(item is ICloudBlobItem) && children.Contains(item))
                            {
                                return DragDropEffects.None;
                            }
                        }
                    }
                    else
                    {
                        // Same account type but a different account: drops between two accounts of
                        // this type are refused.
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
                // Valid
            }
            else if (data.GetDataPresent("FileGroupDescriptorW"))
            {
                // Virtual files are read only through the asynchronous drag interface, so sources
                // without it are refused.
                if (!DragDropHelper.IsAsync(data))
                {
                    return DragDropEffects.None;
                }
            }
            else
            {
                // Bad data!
                return DragDropEffects.None;
            }

            // A key state containing the value 4 chooses Move, otherwise Copy, and the choice is
            // masked by allowed. Allowed Copy|Move with key state 4 gives Move; allowed Move with
            // key state 0 gives None.
            return allowed & (((keyState & 4) == 4) ? DragDropEffects.Move : DragDropEffects.Copy);
        }

        /// <summary>
        /// Builds the clipboard formats for a drag. A null or empty selection, or one containing
        /// any account item, gives null, so accounts cannot be dragged.
        /// </summary>
        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            if (items == null || items.Length == 0 || items.Any(x => x is AccountItem))
            {
                return null;
            }

            // The item array travels under its type name, for drops back into this code. Both
            // effect formats carry Copy as a 4-byte integer, and FileDrop lists one path in
            // hdropTarget for each item name.
            var list = new List<KeyValuePair<string, object>>
                           {
                               new KeyValuePair<string, object>(typeof(ICloudItem[]).ToString(), items),
                               new KeyValuePair<string, object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                               new KeyValuePair<string, object>(CFSTR_DROPEFFECT, new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy))),
                               new KeyValuePair<string, object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray()),
                           };

            // Mount items add the download-only marker, which GetDragDropEffects uses to refuse
            // such data.
            if (items.Any(x => x is IMountItem))
            {
                list.Add(new KeyValuePair<string, object>(CFSTR_DOWNLOADONLY, new MemoryStream(BitConverter.GetBytes(1))));
            }

            return list.ToArray();
        }

        /// <summary>
        /// Routes dropped data, and the first matching format wins in this order. An internal item
        /// array is moved or copied according to the effect, local paths go to the path upload and
        /// virtual files go to the stream upload.
        /// </summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effect, ICloudItem target)
        {
            if (dataObj.GetDataPresent(typeof(ICloudItem[])))
            {
                var items = dataObj.GetData(typeof(ICloudItem[])) as ICloudItem[];
                if (items != null && items.Length > 0)
                {
                    if (effect.HasFlag(DragDropEffects.Move))
                    {
                        await MoveAsync(owner, items, target);
                    }
                    else
                    {
                        await CopyAsync(owner, items, target);
                    }
                }
            }
            else if (dataObj.GetDataPresent(DataFormats.FileDrop))
            {
                var items = dataObj.GetData(DataFormats.FileDrop) as string[];

                if (items != null && items.Length > 0)
                {
                    var behavior = UploadBehavior.None;

                    // When the source supports asynchronous transfer, the upload is marked
                    // asynchronous and the shell is told the operation has started.
                    if (DragDropHelper.IsAsync(dataObj))
                    {
                        behavior |= UploadBehavior.Asynchronous;

                        var asyncOp = DragDropHelper.GetAsync(dataObj);
                        if (asyncOp != null)
                        {
                            asyncOp.StartOperation(IntPtr.Zero);
                        }
                    }

                    if (effect.HasFlag(DragDropEffects.Move))
                    {
                        behavior |= UploadBehavior.Move;
                    }

                    await UploadAsync(owner, items, target, behavior, false);
                }
            }
            else if (dataObj.GetDataPresent("FileGroupDescriptorW"))
            {
                try
                {
                    var ms = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;

                    if (ms != null)
                    {
                        // Descriptors with no attribute bits set are left out.
                        var items = DragDropHelper.EnumDescriptors(ms).Where(x => x.FileAttributes > 0).ToArray();

                        if (items.Length > 0)
                        {
                            // The stream upload runs only when the asynchronous interface is
                            // present, and that upload ends the operation itself. Errors here are
                            // logged, not shown.
                            var asyncOp = DragDropHelper.GetAsync(dataObj);
                            if (asyncOp != null)
                            {
                                asyncOp.StartOperation(IntPtr.Zero);
                                await UploadAsync(owner, dataObj, items, target);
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

        public ICloudItem GetContainer(ICloudItem item) // Google Drive doesn't have Buckets, or Containers
        {
            return null;
        }

        /// <summary>
        /// Builds a folder item from a name without contacting storage. The name gets exactly one
        /// trailing slash and, under a folder, is appended to the parent's name: parent docs/ and
        /// name img/ give docs/img/. Any other kind of parent gives null.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("item");
            }

            if (parent is ICloudAccountItem)
            {
                return new FolderItem(new Folder(((AccountItem)parent).StorageAccount, new FolderProperties(name.TrimEnd('/') + "/")));
            }
            else if (parent is ICloudFolderItem)
            {
                var folder = ((FolderItem)parent).Folder;
                return new FolderItem(new Folder(folder.Account, folder, new FolderProperties(folder.Properties.Name + name.TrimEnd('/') + "/")));
            }

            return null;
        }

        /// <summary>
        /// Lists the children of item. Mount items and mount points list through their mount point.
        /// Account and container items list the drive root, and folders list their own content,
        /// flattened when FlattenHierarchy is set. Results become folder items, file items, or
        /// mount points for files that MountPointManager recognises.
        /// </summary>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item is IMountItem)
            {
                var mountItem = (IMountItem)item;

                var result2 = await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, behavior, token);

                return result2;
            }
            else if (item is MountPoint)
            {
                var mountItem = (MountPoint)item;

                var result = await mountItem.ListAsync(null, behavior, token);

                return result;
            }

            IEnumerable<IGoogleDriveItem> temp;

            var account = item.StorageAccount;
            var flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);
            
            if (item is ICloudAccountItem || item is ICloudContainerItem)
            {
                // A null folder asks the storage for the account root.
                temp = await new GoogleDriveStorage(account).ListFilesAsync(null, flattenHierarchy);
            }
            else
            {
                temp = await new GoogleDriveStorage(account).ListFilesAsync(((FolderItem)item).Folder, flattenHierarchy);
            }

            // Folders limits the result to folders, plus mount points when MountPoints is set,
            // unless Files is also set; Files alone limits it to files.
            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (!behavior.HasFlag(ListBehavior.Files))
                {
                    temp = temp.Where(x =>
                    {
                        if (x is Folder)
                        {
                            return true;
                        }

                        if (behavior.HasFlag(ListBehavior.MountPoints) && x is File && MountPointManager.IsMountPoint(new FileItem((File)x)))
                        {
                            return true;
                        }

                        return false;
                    }).Cast<IGoogleDriveItem>();
                }
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                temp = temp.OfType<global::TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File>().Cast<IGoogleDriveItem>();
            }

            // The projection is lazy, so mount-point detection runs again each time the caller
            // enumerates the result. A recognised file whose mount point cannot be created stays a
            // plain file item.
            return temp.Select(x =>
                                   {
                                       if (x is Folder)
                                       {
                                           return new FolderItem((Folder)x);
                                       }

                                       var item2 = new FileItem((File)x);

                                       if (MountPointManager.IsMountPoint(item2))
                                       {
                                           var mountPoint = MountPointManager.CreateMountPoint(item2);

                                           if (mountPoint != null)
                                           {
                                               return mountPoint;
                                           }
                                       }

                                       return (ICloudItem)item2;
                                   });
        }

        /// <summary>
        /// No extra columns are offered; the column members below do nothing, and Sort reports
        /// every pair as equal.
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

        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            return 0;
        }

        /// <summary>
        /// Flattens the selection into the items an operation will touch. A selected folder is
        /// always expanded through its hierarchy listing; the account only with ExpandContainers,
        /// and the account itself is never added. SkipPlaceholders drops folders, both listed ones
        /// and the selected folder itself. Files and mount entries are added directly with their
        /// sizes. After each selected item the callback gets that item's file count and bytes, then
        /// cancellation is checked.
        /// </summary>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            var skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            var expandDrives = behavior.HasFlag(ListBehavior.ExpandContainers);
            var result = new List<ICloudItem>();

            foreach (var item in items)
            {
                UInt64 increment = 0, incrementSize = 0;

                if ((item is AccountItem || item is FolderItem))
                {
                    if (item is FolderItem || expandDrives)
                    {
                        IEnumerable<IGoogleDriveItem> temp;

                        if (item is AccountItem)
                        {
                            temp = await new GoogleDriveStorage(item.StorageAccount).ListFilesHierarchyAsync();
                        }
                        else
                        {
                            temp = await ((FolderItem)item).Folder.ListFilesHierarchyAsync();
                        }

                        foreach (var current in temp)
                        {
                            if (skipPlaceholder && current is Folder)
                            {
                                continue;
                            }

                            // Listed entries are appended before the selected folder itself, and
                            // only files add to the counters.
                            result.Add(current is Folder ? (ICloudItem)new FolderItem((Folder)current) : new FileItem((File)current));

                            if (current is File)
                            {
                                increment++;
                                incrementSize += (UInt64)((File)current).Properties.Length.GetValueOrDefault();
                            }
                        }
                    }

                    if (item is AccountItem)
                    {
                        continue;
                    }

                    // Example: a selected folder holding 3 files of 10 bytes in all plus one
                    // subfolder yields 5 entries without SkipPlaceholders (3 files, the subfolder,
                    // the folder) and 3 with it; the callback gets 3 and 10 either way.
                    if (!skipPlaceholder)
                    {
                        result.Add(item);
                    }
                }
                else if (item is FileItem)
                {
                    result.Add(item);
                    increment++;
                    incrementSize += (UInt64)item.Size.GetValueOrDefault();
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);
                    increment++;
                    // Mount blobs take their size from the mount information.
                    incrementSize += (UInt64)((IMountItem)item).MountInfo.Size.GetValueOrDefault();
                }
                else if (item is MountFolderItem)
                {
                    var prefix = ((MountFolderItem)item).MountInfo.Prefix;
                    // Mount folders are replaced by their flattened file list, and the folder
                    // itself is not added.
                    var temp = await ((MountFolderItem)item).MountPoint.ListAsync(prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token);

                    foreach (var current in temp)
                    {
                        result.Add(current);
                        increment++;
                        incrementSize += (UInt64)current.Size.GetValueOrDefault();
                    }
                }

                callback?.Invoke(increment, incrementSize);

                // Cancellation is checked only between selected items, not during a listing.
                token.ThrowIfCancellationRequested();
            }

            return result;
        }

        /// <summary>
        /// No URI form is parsed for this account type; both outputs are null.
        /// </summary>
        public IStorageAccount ParseUri(string value, out string path)
        {
            path = null;
            return null;
        }

        /// <summary>
        /// Adds the export extension to a Google Doc's name when the name does not already end with
        /// it. Every other item, and any doc whose name already ends with the extension, returns
        /// Name.
        /// </summary>
        public string GetFullName(ICloudItem item)
        {
            if ((item is FileItem fileItem))
            {
                var googleFile = fileItem.File;

                if (googleFile.Properties.IsGoogleDoc)
                {
                    var extension = global::TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File.GetExtension(googleFile.Properties.MimeType);

                    if (!googleFile.Name.EndsWith(extension))
                    {
                        return googleFile.Name + extension;
                    }
                }
            }
            return item.Name;
        }
    }
}
