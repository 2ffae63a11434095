/*
 * Lists and discovers Azure Files content for the explorer. ListAsync turns an account, share,
 * folder or mount item into its child items, filters them by ListBehavior flags and replaces mount
 * point files with mount points. DiscoverAsync expands a selection into a flat list of work items
 * and reports count and byte growth for each top-level item through a callback.
 * CopyOperation.RunAsync uses that discovery to feed a progress dialog, creates target folders
 * parents first, copies items in parallel through CopyFilesOperation, and for non-copy operations
 * deletes the source folders and evicts the source from the cache. DiscoverFiles does the same
 * kind of discovery for local paths, and ParseUri recognizes Azure Files host names.
 */
namespace TalraRo.CloudXplorer.AzureFiles
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using Common;
    using Common.Caching;
    using Common.Infrastructure;
    using Common.Interop;
    using Common.Logging;
    using Common.Mount;
    using Common.Storage;
    using Common.UI;
    using Helpers;
    using Infrastructure;
    using Mount;
    using Properties;
    using File = Infrastructure.File;

    public partial class StorageManager : IStorageManager
    {
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IEnumerable<ICloudItem> result;

            // Mount items are listed by their mount point under the item's own prefix, while a
            // bare MountPoint is listed from its root with a null prefix.
            if (item is IMountItem)
            {
                return await ((IMountItem)item).GetMountPoint().ListAsync(((IMountItem)item).MountInfo.Prefix, behavior, token);
            }

            if (item is MountPoint)
            {
                return await ((MountPoint)item).ListAsync(null, behavior, token);
            }

            if (item is ICloudAccountItem)
            {
                // A shared access account that is not an account SAS gets its share list from the
                // SAS URI alone rather than from the service. For example, a URI path of
                // "/reports/" is trimmed to the single share name "reports".
                if (item.StorageAccount.AccountInfo is StorageAccountInfo &&
                    ((StorageAccountInfo)item.StorageAccount.AccountInfo).IsSharedAccess &&
                    ((StorageAccountInfo)item.StorageAccount.AccountInfo).IsAccountSas == false)
                {
                    try
                    {
                        var uri = new Uri(((StorageAccountInfo)item.StorageAccount.AccountInfo).SharedAccessUri);

                        return new List<ShareItem>
                        {
                            new ShareItem(
                                new Share(
                                    item.StorageAccount, 
                                    new ShareProperties(uri.AbsolutePath.Trim('/')))),
                        };
                    }
                    catch (UriFormatException)
                    {
                        // A malformed SharedAccessUri yields an empty share list instead of an
                        // error.
                        return Enumerable.Empty<ShareItem>();
                    }
                }

                // Every other account lists all of its shares through FileStorage, and each share
                // is wrapped as a ShareItem.
                return (await new FileStorage(item.StorageAccount).ListSharesAsync(null)).Select(x => new ShareItem(x));
            }

            var flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);

            // Share policies are queried before listing when permissions are requested; the cast
            // means any container item here must be a ShareItem.
            if (item is ICloudContainerItem && behavior.HasFlag(ListBehavior.IncludePermissions))
            {
                SharePolicyManager.QueryPolicies(((ShareItem)item).Share);
            }

            IEnumerable<IFileItem> file;

            // Anything that is neither an account, a mount item nor a container must be a
            // FolderItem, or the cast throws.
            if (item is ICloudContainerItem)
            {
                file = await ((ShareItem)item).Share.ListFilesAsync(null, flattenHierarchy);
            }
            else
            {
                file = await ((FolderItem)item).Folder.ListFilesAsync(flattenHierarchy);
            }

            // Folders without Files keeps folders, plus mount point files when MountPoints is also
            // set; Files without Folders keeps only File entries. With both flags or neither,
            // nothing is filtered.
            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (behavior.HasFlag(ListBehavior.Files) == false)
                {
                    file = file
                        .Where(
                            x =>
                                {
                                    if (x is Folder)
                                    {
                                        return true;
                                    }

                                    return behavior.HasFlag(ListBehavior.MountPoints)
                                        && x is File
                                        && MountPointManager.IsMountPoint(new FileItem((File)x));
                                })
                        .Cast<IFileItem>();
                }
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                file = file.OfType<File>().Cast<IFileItem>();
            }

            // The projection is deferred, so mount point detection and creation run each time the
            // returned sequence is enumerated, not when ListAsync completes.
            result = file
                .Select<IFileItem, ICloudItem>(
                    x =>
                        {
                            if (x is Folder)
                            {
                                return new FolderItem((Folder)x);
                            }

                            var fileItem = new FileItem((File)x);
                            if (MountPointManager.IsMountPoint(fileItem))
                            {
                                var mountPoint = MountPointManager.CreateMountPoint(fileItem);
                                // When CreateMountPoint gives null, the file is still listed as a
                                // plain FileItem.
                                if (mountPoint != null)
                                {
                                    return mountPoint;
                                }
                            }

                            return fileItem;
                        });

            return result;
        }

        /// <summary>
        /// Azure Files adds no custom columns, so there is nothing to return, save or load here.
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
        /// Returning 0 leaves every pair unordered by this manager.
        /// </summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            return 0;
        }

        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            var skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            var expandShares = behavior.HasFlag(ListBehavior.ExpandContainers);

            var result = new List<ICloudItem>();
            foreach (var item in items)
            {
                ulong increment = 0;
                ulong incrementSize = 0;

                if (item is ShareItem || item is FolderItem)
                {
                    // Folders are always expanded, but shares are expanded only when
                    // ExpandContainers is set.
                    if (item is FolderItem | expandShares)
                    {
                        IEnumerable<IFileItem> files;

                        if (item is ShareItem)
                        {
                            files = await ((ShareItem)item).Share.ListFilesHierarchyAsync();
                        }
                        else
                        {
                            files = await ((FolderItem)item).Folder.ListFilesHierarchyAsync();
                        }

                        foreach (var file in files)
                        {
                            // SkipPlaceholders drops folder entries from the hierarchy, so only
                            // files remain from an expanded item.
                            if (skipPlaceholder && file is Folder)
                            {
                                continue;
                            }

                            if (file is Folder)
                            {
                                result.Add(new FolderItem((Folder)file));
                            }
                            else
                            {
                                result.Add(new FileItem((File)file));
                            }

                            // Only files add to the counters, so folders never change the reported
                            // count or size.
                            if (file is File)
                            {
                                increment += 1;
                                incrementSize += (ulong)((File)file).Properties.Length;
                            }
                        }
                    }

                    // The selected share is always kept, after its contents; a selected folder is
                    // kept only when placeholders are not skipped.
                    if (item is ShareItem || skipPlaceholder == false)
                    {
                        result.Add(item);
                    }
                }
                else if (item is FileItem)
                {
                    result.Add(item);
                    increment += 1;
                    // An unknown size counts as zero bytes.
                    incrementSize += (ulong)item.Size.GetValueOrDefault();
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);
                    increment += 1;
                    incrementSize += (ulong)((IMountItem)item).MountInfo.Size.GetValueOrDefault();
                }
                else if (item is MountFolderItem)
                {
                    var mountFolder = (MountFolderItem)item;
                    // A mounted folder is replaced by its files, listed flat under its prefix; the
                    // folder item itself is not added.
                    var children = await mountFolder.MountPoint.ListAsync(mountFolder.MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token);
                    foreach (var child in children)
                    {
                        result.Add(child);
                        increment += 1;
                        incrementSize += (ulong)child.Size.GetValueOrDefault();
                    }
                }

                // The callback receives only the growth caused by this top-level item, not running
                // totals.
                if (callback != null)
                {
                    callback(increment, incrementSize);
                }

                // Cancellation is checked only between top-level items, so a single large item
                // finishes its listing first.
                token.ThrowIfCancellationRequested();
            }

            return result;
        }

        /// <summary>
        /// Shared state for one copy, move or rename run, read by RunAsync and by the
        /// CopyFilesOperation it creates.
        /// </summary>
        private sealed class CopyOperation
        {
            public ICloudItem source;

            public HandleRef owner;

            public ICloudItem[] items;

            /// <summary>
            /// Cancelled when the dialog reports that the user cancelled; its token is passed to
            /// discovery and to the parallel copy.
            /// </summary>
            public CancellationTokenSource token;

            public SynchronizationContext context;

            public OperationsProgressDialog dialog;

            public StorageOperationType operationType;

            public ICloudItem target;

            public bool crossAccount;

            /// <summary>
            /// When null at the start of RunAsync, a callback that posts totals to the dialog is
            /// created and stored here.
            /// </summary>
            public Action<ulong, ulong> onDiscoverProgress;

            public SendOrPostCallback kj;

            public SendOrPostCallback kk;

            internal async Task RunAsync()
            {
                CopyFilesOperation p = new CopyFilesOperation();
                p.owner = this;
                // ListBehavior.None means shares are not expanded and folder items stay in the
                // list. The progress callback runs through context.Send, so dialog totals are
                // updated synchronously on the context's thread, and a cancelled dialog cancels
                // the token.
                var s = await IoC.Resolve<IStorageManager>(source.StorageAccount.Type).DiscoverAsync(
                    owner,
                    items,
                    ListBehavior.None,
                    token.Token,
                    onDiscoverProgress ?? (onDiscoverProgress = (inc, incSize) => context.Send(
                        _ =>
                            {
                                dialog.TotalCount += inc;
                                dialog.TotalSize += incSize;
                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            },
                        null)));

                p.workItems = s;
                token.Token.ThrowIfCancellationRequested();
                context.Send(
                    _ =>
                        {
                            // Discovery is done, so the dialog switches to run mode with a
                            // percentage scale of 100.
                            dialog.Mode = OperationMode.Run;
                            dialog.ShowsTimeRemaining = true;
                            dialog.TotalValue = 100;
                        },
                    null);
                p.itemsSoFar = 0;
                p.skipAll = false;
                p.overwriteAll = false;

                // Create all folders
                var folders = new Dictionary<ICloudFolderItem, object>();
                // The dictionary serves as a set: it takes every discovered folder except the
                // source, plus every folder ancestor up to the source, so intermediate folders
                // exist even when only files were discovered.
                foreach (var workItem in p.workItems)
                {
                    if (workItem is ICloudFolderItem && source.Equals(workItem) == false)
                    {
                        folders[(ICloudFolderItem)workItem] = null;
                    }

                    ICloudItem parent;
                    for (parent = workItem.GetParent(); (parent is ICloudFolderItem) && source.Equals(parent) == false; parent = parent.GetParent())
                    {
                        folders[(ICloudFolderItem)parent] = null;
                    }
                }

                if (operationType == StorageOperationType.Rename)
                {
                    // For a rename the source folder itself is also recreated at the target; the
                    // cast requires the source to be a folder item.
                    folders[(ICloudFolderItem)source] = null;
                }

                // Sorting by prefix length creates parents before children; for example "a/"
                // (length 2) comes before "a/b/" (length 4).
                var creationOrder = folders.Keys.OrderBy(x => x.Prefix.Length).ToList();
                foreach (var folder in creationOrder)
                {
                    // A null relative path is shown as "." in the dialog.
                    var relativeName = IoC.Resolve<IStorageManager>(folder.StorageAccount.Type).GetRelativePath(folder, source);
                    context.Send(
                        e =>
                            {
                                dialog.ItemPath = string.Format(
                                    "{0}:{1}", 
                                    source is ICloudContainerItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), 
                                    relativeName ?? ".");

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, 
                        null);
                    token.Token.ThrowIfCancellationRequested();

                    try
                    {
                        var f = FileHelper.GetTargetFolder(target, relativeName);
                        // Storage errors while creating a folder are logged and skipped, so one
                        // failed folder does not stop the run.
                        await f.CreateAsync(false);

                        if (operationType != StorageOperationType.Rename)
                        {
                            // Creation notifications are not sent for a rename.
                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(f));
                        }
                    }
                    catch (Microsoft.WindowsAzure.Storage.StorageException ex)
                    {
                        Log.Exception(ex);
                    }
                }

                p.state = new ParallelState(p.workItems.Count, null);
                // Each work item is addressed by its index and copied by CopyItemAsync at most
                // TaskHelper.Dop at a time.
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, p.workItems.Count), TaskHelper.Dop, p.CopyItemAsync, token.Token);

                // A copy leaves the source alone; other operations then delete the discovered
                // source folders.
                if (operationType == StorageOperationType.Copy)
                {
                    return;
                }

                try
                {
                    await IoC.Resolve<IStorageManager>(source.StorageAccount.Type).SilentDeleteAsync(p.workItems.OfType<ICloudFolderItem>().ToArray<ICloudItem>(), true);
                }
                catch (Exception ex)
                {
                    // Deletion failures are only logged, so the cache entry is still removed
                    // afterwards.
                    Log.Exception(ex);
                }

                Cache.Remove(CacheHelper.GetCacheKey(source));
            }
        }

        private sealed partial class CopyFilesOperation
        {
            public List<ICloudItem> workItems;

            /// <summary>
            /// Reset to zero by RunAsync before copying starts.
            /// </summary>
            public int itemsSoFar;

            public ParallelState state;

            /// <summary>
            /// These two flags are cleared before copying begins.
            /// </summary>
            public bool overwriteAll;

            public bool skipAll;

            public CopyOperation owner;

            public SendOrPostCallback ku;

            public SendOrPostCallback kv;
        }

        /// <summary>
        /// Returns every file and directory under the given local paths, depth first, or null when
        /// the callback asks to cancel. The callback gets running totals of files and bytes and
        /// returns true to cancel.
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
                    var file = new FileInfo(item);
                    // A path counts as a file only when its attributes are positive and lack
                    // Directory; anything else is handled as a directory.
                    if (file.Attributes > 0 && file.Attributes.HasFlag(FileAttributes.Directory) == false)
                    {
                        result.Add(file);
                        totalCount += 1;
                        totalSize += (ulong)file.Length;
                        continue;
                    }

                    var dir = new DirectoryInfo(item);
                    result.Add(dir);

                    // The nested callback adds the growth of the child's running totals into this
                    // level's totals before passing them on. A true result from the callback means cancel.
                    ulong reportedCount = 0;
                    ulong reportedSize = 0;
                    var subcontent = DiscoverFiles(dir.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                    {
                        // For example, if a child reports (3, 300) and then (5, 500), this level
                        // adds 3 and 300 bytes, then only 2 and 200.
                        totalCount += count - reportedCount;
                        totalSize += size - reportedSize;
                        reportedCount = count;
                        reportedSize = size;

                        return callback(totalCount, totalSize);
                    });

                    // A null child result means cancellation, which is passed straight up without
                    // reporting.
                    if (subcontent != null)
                    {
                        result.AddRange(subcontent);
                    }
                    else
                    {
                        // Cancel request
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    // Errors on one path are logged and that path is skipped, so the rest of the
                    // list is still discovered.
                    Log.Exception(ex);
                }
            }

            // Each level reports its totals once at its end, even for an empty list.
            if (callback(totalCount, totalSize))
            {
                // Cancel request
                return null;
            }

            return result;
        }

        /// <summary>
        /// Try to parse a given URI.
        /// </summary>
        /// <param name="value">The value to parse.</param>
        /// <param name="path">The account relative path extracted from the URI.</param>
        /// <returns>Returns a new instance of the <see cref="StorageAccount"/> class if the URI was known by its storage provider; otherwise, <see langword="null"/>.</returns>
        public IStorageAccount ParseUri(string value, out string path)
        {
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri))
            {
                // Host suffixes for Azure Files in the public, China and US Government clouds are
                // accepted.
                if (uri.Host.EndsWith(".file.core.windows.net", StringComparison.OrdinalIgnoreCase) ||
                    uri.Host.EndsWith(".file.core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) ||
                    uri.Host.EndsWith(".file.core.usgovcloudapi.net", StringComparison.OrdinalIgnoreCase))
                {
                    path = uri.PathAndQuery;
                    return new StorageAccount(new StorageAccountInfo(uri.Host.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries)[0]), StorageAccountType.AzureFiles);
                }
            }

            path = null;
            return null;
        }

        public string GetFullName(ICloudItem item)
        {
            // The full name is just the item's Name, with no account or path prefix.
            return item.Name;
        }
    }
}
