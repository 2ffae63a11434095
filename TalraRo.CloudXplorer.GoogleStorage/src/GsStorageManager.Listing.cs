/*
 * Lists, sorts and expands Google Storage items for the explorer view and runs copy, move and
 * rename operations. ListAsync turns an account, bucket, folder or mounted item into the child
 * items the view shows. Along the way it collapses object generations and swaps mount-point
 * objects for their mount points. GetColumnValue, Sort, SaveColumns and LoadColumns serve the
 * single Owner column kept in the static CustomColumns array, which every instance shares.
 * DiscoverAsync expands a selection into a flat list and reports running counts and sizes.
 * CopyMoveAsync uses it before it resets a set of instance fields and hands each object index to a
 * parallel copy step.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Mount;
using System;
using TalraRo.CloudXplorer.Common.Infrastructure;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Forms;
using System.Linq;
using TalraRo.CloudXplorer.GoogleStorage.Properties;
using System.Threading;
using System.Threading.Tasks;
using System.Net;
using System.Runtime.InteropServices;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {
        #region Constants

        /// <summary>
        /// This array is static and mutable: LoadColumns writes saved widths into these same
        /// headers, so all instances and every caller holding the array see one set of widths. Its
        /// index 0 is the columnIndex 0 and sortIndex 0 that GetColumnValue and Sort handle.
        /// </summary>
        private static ColumnHeader[] CustomColumns = new ColumnHeader[]
            {
                new ColumnHeader
                {
                    Width = 75,
                    Name = "Owner",
                    TextAlign = HorizontalAlignment.Right,
                    Text = Resources.ColumnOwner
                }
            };
        #endregion

        #region IStorageManager Members

        /// <summary>
        /// A mounted item lists through its mount point, starting at its own prefix, and an account
        /// lists its buckets. For buckets and folders the flags choose flattening, placeholder
        /// skipping and versions, and then Folders and Files filter the result.
        /// </summary>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            IEnumerable<IGsItem> items;

            // Mount and account items all return early, so only buckets and folders reach the
            // casts further down.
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
                var buckets = await new GsStorage(item.StorageAccount).ListBucketsAsync();

                return buckets.Select(x => new BucketItem(x));
            }

            var flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);
            var skipPlaceHolder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            var includeVersions = behavior.HasFlag(ListBehavior.IncludeVersions);


            // Any container is cast to BucketItem and anything else to FolderItem, so an item of
            // any other type throws InvalidCastException.
            if (item is ICloudContainerItem)
            {
                items = await ((BucketItem)item).Bucket.ListObjectsAsync(null, null, skipPlaceHolder, flattenHierarchy, includeVersions);
            }
            else
            {
                items = await ((FolderItem)item).Folder.ListObjectsAsync(skipPlaceHolder, flattenHierarchy, includeVersions);
            }

            // With Folders but not Files, only folders remain, plus mount-point objects when
            // MountPoints is set. With Files but not Folders, only objects remain. With both flags
            // or neither, the list is left unfiltered.
            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (!behavior.HasFlag(ListBehavior.Files))
                {
                    items = items.Where(x =>
                        {
                            if (x is GsFolder)
                            {
                                return true;
                            }

                            // IsMountPoint is asked through a temporary ObjectItem wrapper, the
                            // same test the grouping step below applies to each object.
                            if (behavior.HasFlag(ListBehavior.MountPoints) && x is GsObject && MountPointManager.IsMountPoint(new ObjectItem((GsObject)x)))
                            {
                                return true;
                            }

                            return false;
                        }).Cast<IGsItem>();
                }
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                items = items.OfType<GsObject>().Cast<IGsItem>();
            }

            // ToLookup groups items that compare equal under IGsItem's own equality and yields one
            // item per group. A folder wins if the group has one. Otherwise the object with the
            // highest Generation is kept, for example generation 7 over generation 3, and it is
            // replaced by its mount point when CreateMountPoint returns one. A group with neither
            // yields null, which OfType drops.
            return items.ToLookup(x => x, x => x)
                .Select(x =>
                {
                    var folder = x.OfType<GsFolder>().FirstOrDefault();

                    if (folder != null)
                    {
                        return (ICloudItem)new FolderItem(folder);
                    }

                    var blob = x.OfType<GsObject>().OrderByDescending(y => y.Properties.Generation).FirstOrDefault();

                    if (blob != null)
                    {
                        var blobItem = new ObjectItem(blob);

                        if (MountPointManager.IsMountPoint(blobItem))
                        {
                            var mountPoint = MountPointManager.CreateMountPoint(blobItem);

                            if (mountPoint != null)
                            {
                                return mountPoint;
                            }
                        }

                        return blobItem;
                    }

                    return null;
                }).OfType<ICloudItem>();
        }

        /// <summary>
        /// The shared static array itself is returned, so width changes made through it persist
        /// into SaveColumns.
        /// </summary>
        public ColumnHeader[] GetCustomColumns()
        {
            return CustomColumns;
        }

        /// <summary>
        /// Only column 0 (Owner) has a value, and only for ObjectItem rows. Every other item type
        /// shows blank, as does an object with no owner.
        /// </summary>
        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            var blobItem = item as ObjectItem;

            if (blobItem != null && columnIndex == 0)
            {
                if (blobItem.Object.Properties.Owner == null)
                    return null;

                return blobItem.Object.Properties.Owner.ToString();
            }

            return null;
        }

        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            // Any earlier GoogleStorage entry is overwritten, with widths stored in column order,
            // the same order LoadColumns reads them back.
            state[StorageAccountType.GoogleStorage] = CustomColumns.Select(x => x.Width).ToList();
        }

        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            List<int> widths;

            // A missing or null entry keeps the current widths. Saved widths beyond the column
            // count are ignored, and a shorter list leaves the remaining columns unchanged. For
            // example, saved [90, 40] sets Owner to 90 and drops 40.
            if (state.TryGetValue(StorageAccountType.GoogleStorage, out widths) && widths != null)
            {
                for (int i = 0; i < widths.Count; i++)
                {
                    if (CustomColumns.Length <= i)
                    {
                        break;
                    }

                    CustomColumns[i].Width = widths[i];
                }
            }
        }

        /// <summary>
        /// The result is negative, zero or positive, like a comparer's. The checks run in order:
        /// name comparison for accounts, buckets and folder pairs first, then the
        /// folder-versus-object cases, then mount items, which compare equal to anything that is
        /// left. Only after all that are both sides cast to ObjectItem.
        /// </summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            // Descending order is produced by swapping the arguments, not by negating the result.
            if (x is ICloudAccountItem || x is ICloudContainerItem || (x is ICloudFolderItem && y is ICloudFolderItem))
            {
                // accounts and buckets can only be sorted by name
                // both x and y are folders, sort by name
                return sortDescending ? (ObjectHelper.CompareNamesIgnoreCase(y.Name, x.Name, sortAlphabetically)) : ObjectHelper.CompareNamesIgnoreCase(x.Name, y.Name, sortAlphabetically);
            }

            if (x is ICloudBlobItem && y is ICloudFolderItem)
            {
                // folders are always sorted first
                return sortDescending ? 1 : -1;
            }

            if (x is ICloudFolderItem && y is ICloudBlobItem)
            {
                // folders are always sorted first
                return sortDescending ? -1 : 1;
            };

            // A mount item never reaches the ObjectItem casts below, because it compares as equal
            // here.
            if (x is IMountItem || y is IMountItem)
            {
                return 0;
            }

            var xBlobItem = (ObjectItem)x;
            var yBlobItem = (ObjectItem)y;

            var xBlob = xBlobItem.Object.Properties;
            var yBlob = yBlobItem.Object.Properties;

            // Comparer<GsOwner>.Default relies on GsOwner's own comparison. Any sortIndex other
            // than 0 leaves two objects equal.
            if (sortIndex == 0)
            {
                // A null owner, which GetColumnValue also treats as possible, sorts ahead of any
                // owner.
                return sortDescending ? Comparer<GsOwner>.Default.Compare(yBlob.Owner, xBlob.Owner) : Comparer<GsOwner>.Default.Compare(xBlob.Owner, yBlob.Owner);
            }

            return 0;
        }

        /// <summary>
        /// A progress dialog is shown in Preflight mode while the selection is expanded on a worker
        /// thread. It then switches to Run while objects are copied by TaskHelper.Dop parallel
        /// workers. For a rename the source path is the first item itself, and otherwise it is that
        /// item's parent. items must not be empty, because items[0] is always read.
        /// </summary>
        async Task CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, StorageOperationType operationType)
        {
            var source = operationType == StorageOperationType.Rename ? items[0] : items[0].GetParent();

            var dialog = new OperationsProgressDialog
            {
                Mode = OperationMode.Preflight,
                TargetPath = string.Format("{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
                SourcePath = string.Format("{0}:{1}", items[0].StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(source.StorageAccount.Type).GetAbsolutePath(source))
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

            dialog.ShowDialog(new Win32Window(owner));

            var handleRef = dialog.HandleRef;
            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;

            try
            {
                // Task.Run keeps discovery and copying off the calling thread, and dialog updates
                // go back through context.Send, which blocks the worker until the captured context
                // has applied them.
                await Task.Run(async () =>
                {
                    // Folders are expanded into their objects (placeholders included, so empty
                    // folders travel too); each object is then copied by CopyObjectsInternalAsyncCore.
                    var files = await this.DiscoverAsync(handleRef, items, ListBehavior.None, token.Token, (count, size) => context.Send(_ =>
                    {
                        dialog.TotalCount += count;
                        dialog.TotalSize += size;
                    }, null));

                    // Only ObjectItem entries become work items. These instance fields are reset
                    // on every call before the parallel loop starts, so each index passed to
                    // CopyObjectsInternalAsyncCore belongs to this operation's list, dialog and
                    // token.
                    workItems = files.OfType<ObjectItem>().Cast<ICloudItem>().ToList();
                    DataContext = new CopyDataContext { Dialog = dialog, OperationType = operationType, Source = source, Target = target, Context = context };
                    TokenSource = token;
                    skipAll = overwriteAll = false;
                    itemsSoFar = 0;

                    context.Send(_ => dialog.Mode = OperationMode.Run, null);
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, CopyObjectsInternalAsyncCore, token.Token);

                    // A move or rename changes the source's children, so its view is notified,
                    // while a copy leaves the source as it was.
                    if (operationType != StorageOperationType.Copy)
                    {
                        NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, source);
                    }
                }, token.Token);
            }
            catch (Exception ex)
            {
                // Cancellation ends quietly. Any other error halts the dialog, stops its timer and
                // shows the message over the dialog before the finally block closes it.
                if (!ex.IsCanceled())
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // The finally block runs on every path, so the token source and dialog are
                // released even after an error or cancellation.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Walks local paths depth-first, adding each file, and each directory followed by its
        /// contents, while summing file counts and byte lengths. A callback that returns true stops
        /// the walk: null comes back, and a parent receiving null also returns null. Any path that
        /// throws is logged and skipped.
        /// </summary>
        static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            ulong totalCount = 0;
            ulong totalSize = 0;

            var result = new List<FileSystemInfo>();

            foreach (var item in items)
            {
                try
                {
                    var fileInfo = new FileInfo(item);

                    // A path that does not exist reports attributes of -1, which is not above
                    // zero, so it goes to the directory branch, where listing its contents throws
                    // and is logged.
                    if ((int)fileInfo.Attributes > 0 && !fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        result.Add(fileInfo);
                        ++totalCount;
                        totalSize += (ulong)fileInfo.Length;
                    }
                    else
                    {
                        var directoryInfo = new DirectoryInfo(item);

                        result.Add(directoryInfo);

                        // The nested walk reports through a wrapper that adds its figures to this
                        // level's totals before asking the outer callback whether to stop.
                        var files = DiscoverFiles(directoryInfo.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                        {
                            totalCount += count;
                            totalSize += size;

                            return callback(totalCount, totalSize);
                        });

                        if (files != null)
                        {
                            result.AddRange(files);
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            if (callback(totalCount, totalSize))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Folders, and buckets only when ExpandContainers is set, are replaced by every object
        /// under them. Plain objects and mounted blobs pass through, and mounted folders are listed
        /// flat, files only. After each selected item the callback receives that item's count and
        /// byte size.
        /// </summary>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            var skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            var expandBuckets = behavior.HasFlag(ListBehavior.ExpandContainers);
            var includeVersions = behavior.HasFlag(ListBehavior.IncludeVersions);

            var result = new List<ICloudItem>();

            foreach (var item in items)
            {
                ulong increment = 0;
                ulong incrementSize = 0;

                if (item is BucketItem || item is FolderItem)
                {
                    if (item is FolderItem || expandBuckets)
                    {
                        var itemsNew = item is BucketItem ? await ((BucketItem)item).Bucket.ListObjectsHierarchyAsync(includeVersions) : await ((FolderItem)item).Folder.ListObjectsHierarchyAsync(includeVersions);

                        // Objects are grouped by equality and judged by their newest generation.
                        // When SkipPlaceholders is set, a placeholder group is dropped. Otherwise
                        // every generation is added, but only a non-placeholder group adds one to
                        // the count and the newest generation's length to the size. For example,
                        // generations 1 (10 bytes) and 2 (25 bytes) add two items, count 1 and
                        // size 25.
                        foreach (var group in itemsNew.OfType<GsObject>().ToLookup(x => x))
                        {
                            var blob = group.OrderByDescending(x => x.Properties.Generation).FirstOrDefault();

                            if (blob != null)
                            {
                                if (skipPlaceholder && blob.IsPlaceholder)
                                {
                                    continue;
                                }

                                foreach (var subItem in group)
                                {
                                    result.Add(new ObjectItem(subItem));
                                }

                                if (!blob.IsPlaceholder)
                                {
                                    ++increment;
                                    incrementSize += (ulong)blob.Properties.Length.GetValueOrDefault();
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without ExpandContainers a bucket passes through as it is and adds
                        // nothing to the count or size.
                        result.Add(item);
                    }
                }
                else if (item is ObjectItem)
                {
                    result.Add(item);
                    ++increment;
                    incrementSize += (ulong)item.Size.GetValueOrDefault();
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);
                    ++increment;
                    // A mounted blob's size comes from its mount info, and a missing size counts
                    // as zero.
                    incrementSize += (ulong)((IMountItem)item).MountInfo.Size.GetValueOrDefault();
                }
                else if (item is MountFolderItem)
                {
                    var mountedItems = await ((MountFolderItem)item).MountPoint.ListAsync(((MountFolderItem)item).MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token);

                    foreach (var mountedItem in mountedItems)
                    {
                        result.Add(mountedItem);
                        ++increment;
                        incrementSize += (ulong)mountedItem.Size.GetValueOrDefault();
                    }
                }
                    
                // The callback is optional, and it is called once per selected item, even when
                // that item added nothing.
                if (callback != null)
                {
                    callback(increment, incrementSize);
                }

                // Cancellation is checked only between selected items and after the callback, so a
                // listing that is already running completes and its progress is reported first.
                token.ThrowIfCancellationRequested();
            }

            return result;
        }

        /// <summary>
        /// Accepts absolute URIs whose host ends with storage.googleapis.com, compared
        /// case-insensitively, and returns their path and query unchanged along with a new
        /// GoogleStorage account. Anything else returns null and sets path to null.
        /// </summary>
        public IStorageAccount ParseUri(string value, out string path)
        {
            if (Uri.TryCreate(value, UriKind.Absolute, out Uri uri) &&
                uri.Host.EndsWith("storage.googleapis.com", StringComparison.OrdinalIgnoreCase))
            {
                path = uri.PathAndQuery;

                return new StorageAccount(new GsStorageAccountInfo("$$$"), StorageAccountType.GoogleStorage);
            }

            path = null;
            return null;
        }

        /// <summary>
        /// The item's Name is returned on its own, without any parent path.
        /// </summary>
        public string GetFullName(ICloudItem item)
        {
            return item.Name;
        }

        #endregion
    }
}
