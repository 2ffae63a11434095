/*
 * Lists, displays, sorts, discovers and copies items for S3 storage accounts. ListAsync works by
 * the kind of item it gets. Mount items and mount points hand the call to their mount point.
 * Account items list buckets. Buckets and folders list objects, filter them by the ListBehavior
 * flags and keep one entry per key. The custom columns (storage class, owner) are filled by
 * GetColumnValue, ordered by Sort, and their widths are stored and restored with SaveColumns and
 * LoadColumns. CopyMoveAsync first uses DiscoverAsync to expand the selection and total it for a
 * progress dialog, then copies objects in parallel on the server. DiscoverFiles walks local paths
 * recursively through a callback that can cancel.
 */
namespace TalraRo.CloudXplorer.AmazonS3
{
    using TalraRo.CloudXplorer.AmazonS3.Helpers;
    using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
    using TalraRo.CloudXplorer.AmazonS3.Mount;
    using TalraRo.CloudXplorer.AmazonS3.Properties;
    using TalraRo.CloudXplorer.AmazonS3.UI;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Interop;
    using TalraRo.CloudXplorer.Common.Logging;
    using TalraRo.CloudXplorer.Common.Mount;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Common.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    /// <summary>
    /// Amazon S3 storage manager.
    /// </summary>
    public partial class S3StorageManager : IStorageManager
    {
        #region Public Methods and Operators

        /// <summary>
        /// List the items at the specified <paramref name="item" />.
        /// </summary>
        /// <param name="owner">The window owner.</param>
        /// <param name="item">The storage item.</param>
        /// <param name="behavior">The behavior when listing items.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>
        /// The child items.
        /// </returns>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            // A null item is rejected before any of the type tests below.
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Mount items are tested before the S3 casts further down. A mount item lists its own
            // mount point, starting from the prefix stored in its MountInfo.
            if (item is IMountItem)
            {
                return await ((IMountItem)item).GetMountPoint().ListAsync(((IMountItem)item).MountInfo.Prefix, behavior, token);
            }

            if (item is MountPoint)
            {
                // A bare mount point is listed from its root, which is why the prefix is null.
                return await ((MountPoint)item).ListAsync(null, behavior, token);
            }

            if (item is ICloudAccountItem)
            {
                // An account lists its buckets, each wrapped in a BucketItem; the behavior flags
                // are not applied to buckets.
                return (await new S3Storage(item.StorageAccount).ListBucketsAsync()).Select(x => new BucketItem(x));
            }

            // The flags are read once here and passed to the listing calls, which do the
            // flattening, placeholder skipping and version inclusion.
            bool flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);
            bool skipPlaceHolder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            bool includeVersions = behavior.HasFlag(ListBehavior.IncludeVersions);
            // Container items are cast to BucketItem; every other item that reaches this point is
            // cast to FolderItem, so any other item type throws InvalidCastException here.
            IEnumerable<IS3Item> items = item is ICloudContainerItem ?
                await ((BucketItem)item).Bucket.ListObjectsAsync(null, null, skipPlaceHolder, flattenHierarchy, includeVersions) :
                await ((FolderItem)item).Folder.ListObjectsAsync(skipPlaceHolder, flattenHierarchy, includeVersions);

            // Folders without Files keeps folders and, when MountPoints is also set, mount-point
            // objects. Files without Folders keeps only S3Object entries. Both flags set, or
            // neither, leaves the list unfiltered.
            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (!behavior.HasFlag(ListBehavior.Files))
                {
                    // The filter is lazy, so IsMountPoint is only called when the lookup below
                    // enumerates the list.
                    items = items.Where(x => x is S3Folder || (behavior.HasFlag(ListBehavior.MountPoints) && x is S3Object && MountPointManager.IsMountPoint(new ObjectItem((S3Object)x)))).Cast<IS3Item>();
                }
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                items = items.OfType<S3Object>().Cast<IS3Item>();
            }

            // ToLookup enumerates the listing at once and groups entries that compare equal, such
            // as versions of one key. The Select after it is lazy, so the item wrappers and mount
            // point checks are rebuilt each time the result is enumerated.
            return items.ToLookup(x => x).Select(x =>
                {
                    // When a group holds a folder, the folder is shown and any objects equal to it
                    // are hidden.
                    var folder = x.OfType<S3Folder>().FirstOrDefault();
                    if (folder != null)
                    {
                        return (ICloudItem)new FolderItem(folder);
                    }

                    // Only the newest version is shown. For example, versions modified at 10:00
                    // and 11:00 give one item built from the 11:00 version.
                    var newestVersion = x.OfType<S3Object>().OrderByDescending(y => y.Properties.LastModified).FirstOrDefault();
                    if (newestVersion != null)
                    {
                        var objectItem = new ObjectItem(newestVersion);
                        // An object that marks a mount point is shown as a mount item. If
                        // CreateMountPoint returns null, the plain object item is shown instead.
                        if (MountPointManager.IsMountPoint(objectItem))
                        {
                            var mountItemPoint = MountPointManager.CreateMountPoint(objectItem);
                            if (mountItemPoint != null)
                            {
                                return mountItemPoint;
                            }
                        }

                        return objectItem;
                    }

                    // A group with neither a folder nor an object yields null, which the OfType
                    // call drops.
                    return null;
                }).OfType<ICloudItem>();
        }

        /// <summary>
        /// Gets the column headers for the storage manager.
        /// </summary>
        /// <returns>
        /// The <see cref="T:System.Windows.Forms.ColumnHeader" />.
        /// </returns>
        public ColumnHeader[] GetCustomColumns()
        {
            // The shared array itself is returned, so the width changes made by LoadColumns are
            // seen by every caller.
            return CustomColumns;
        }

        /// <summary>
        /// Gets the value for the custom sort column columns.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="columnIndex">Index of the column.</param>
        /// <returns>
        /// The column value.
        /// </returns>
        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            // Only object items have column values; every other item gives null in every column.
            var objectItem = item as ObjectItem;
            if (objectItem != null)
            {
                switch (columnIndex)
                {
                    case 0:
                        // Column 0 shows the storage class as a localized name. Any class without
                        // a case here shows as Unknown.
                        switch (objectItem.Object.Properties.StorageClass)
                        {
                            case S3StorageClass.Glacier:
                                return Resources.Glacier;

                            case S3StorageClass.Reduced:
                                return Resources.Reduced;

                            case S3StorageClass.Standard:
                                return Resources.Standard;

                            case S3StorageClass.StandardInfrequentAccess:
                                return Resources.StandardInfrequentAccess;

                            default:
                                return Resources.Unknown;
                        }

                    case 1:
                        // Column 1 shows the owner as text, or null when the object has no owner.
                        return objectItem.Object.Properties.Owner != null ? objectItem.Object.Properties.Owner.ToString() : null;
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the columns.
        /// </summary>
        /// <param name="state">The state.</param>
        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            // The widths are stored by column index and replace any earlier entry for S3;
            // LoadColumns reads them back by the same index.
            state[StorageAccountType.AmazonS3] = CustomColumns.Select(x => x.Width).ToList();
        }

        /// <summary>
        /// Loads the columns.
        /// </summary>
        /// <param name="state">The state.</param>
        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            List<int> columns;
            // A missing entry or a null list leaves the widths unchanged. For example, three
            // stored widths with two columns set the first two columns and ignore the third. One
            // stored width with two columns leaves the second column as it was.
            if (state.TryGetValue(StorageAccountType.AmazonS3, out columns))
            {
                if (columns != null)
                {
                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (CustomColumns.Length <= i)
                        {
                            break;
                        }

                        CustomColumns[i].Width = columns[i];
                    }
                }
            }
        }

        /// <summary>
        /// Comparison operator used for sorting the items in the browser.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="sortIndex">Index of the sort column.</param>
        /// <param name="sortDescending">if set to <c>true</c> sort descending.</param>
        /// <param name="sortAlphabetically">if set to <c>true</c> sort using true alphabet sorting.</param>
        /// <returns>
        /// Relative order of the items being compared.
        /// </returns>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            // Both items must be non-null; each is checked separately so the exception names the
            // bad argument.
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            // Accounts, containers and pairs of folders are ordered by name, ignoring case.
            // Descending order swaps the arguments. Only x is tested for the account and container
            // cases.
            if (x is ICloudAccountItem || x is ICloudContainerItem || (x is ICloudFolderItem && y is ICloudFolderItem))
            {
                return sortDescending ? ObjectHelper.CompareNamesIgnoreCase(y.Name, x.Name, sortAlphabetically) : ObjectHelper.CompareNamesIgnoreCase(x.Name, y.Name, sortAlphabetically);
            }

            // In ascending order a blob is placed before a folder; descending order reverses this.
            if (x is ICloudBlobItem && y is ICloudFolderItem)
            {
                return sortDescending ? 1 : -1;
            }

            if (x is ICloudFolderItem && y is ICloudBlobItem)
            {
                return sortDescending ? -1 : 1;
            }

            // If we have reached this point it is assumed we are sorting objects (not buckets or folders)
            if (x is IMountItem || y is IMountItem)
            {
                // Mount items have no S3 object properties, so they compare equal to any object.
                return 0;
            }

            // Every pair left at this point is cast to ObjectItem; any other item type throws
            // InvalidCastException.
            var xProperties = ((ObjectItem)x).Object.Properties;
            var yProperties = ((ObjectItem)y).Object.Properties;
            switch (sortIndex)
            {
                case 0:
                    // Storage classes are compared by their enum order, not by their displayed
                    // names.
                    return sortDescending ? yProperties.StorageClass.CompareTo(xProperties.StorageClass) : xProperties.StorageClass.CompareTo(yProperties.StorageClass);

                case 1:
                    // A null owner, which GetColumnValue also treats as possible, sorts ahead of
                    // any owner.
                    return sortDescending ? Comparer<S3Owner>.Default.Compare(yProperties.Owner, xProperties.Owner) : Comparer<S3Owner>.Default.Compare(xProperties.Owner, yProperties.Owner);
            }

            // Any other sort index leaves the two objects equal.
            return 0;
        }

        /// <summary>
        /// Copies the specified <paramref name="items" /> to the <paramref name="target" />.
        /// </summary>
        /// <param name="owner">The window owner.</param>
        /// <param name="items">The items to copy.</param>
        /// <param name="target">The copy target.</param>
        /// <returns>
        /// Awaitable task.
        /// </returns>
        private async Task CopyMoveAsync(HandleRef owner, ICloudItem[] items, ICloudItem target, StorageOperationType operationType)
        {
            // For Rename the first item itself is the source. For Copy and Move its parent is the
            // source, and relative names are computed against it. The first item stands for the
            // whole selection, so items must not be empty.
            ICloudItem source = operationType == StorageOperationType.Rename ? items[0] : items[0].GetParent();

            // The dialog starts in Preflight, while discovery counts the work. Both paths are
            // shown as account info and absolute path joined by a colon.
            OperationsProgressDialog dialog = new OperationsProgressDialog()
            {
                Mode = OperationMode.Preflight,
                TargetPath = string.Format(
                    "{0}:{1}", target.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetAbsolutePath(target)),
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
            dialog.ShowDialog(new Win32Window(owner)); // The dialog must be shown before the handle can be accessed
            HandleRef handleRef = dialog.HandleRef;
            // This one source is cancelled by the overwrite prompt's Cancel choice and by the
            // dialog's cancel flag. Its token stops discovery, the parallel loop and the outer
            // Task.Run, and the source is disposed in the finally block.
            CancellationTokenSource token = new CancellationTokenSource();
            // The UI context is captured here because the work runs on Task.Run; every dialog
            // change is posted back to this context.
            var context = SynchronizationContext.Current;
            // The target bucket's encryption policy is read once for all copies. The target must
            // be a BucketItem or a FolderItem, or the cast throws.
            var encryptionPolicy = IoC.Resolve<S3BucketEncryptionPolicyManager>().Get(target is BucketItem ? ((BucketItem)target).Bucket : ((FolderItem)target).Folder.Bucket);

            try
            {
                await Task.Run(async () =>
                {
                    long totalCount = 0;
                    long totalSize = 0;
                    // ListBehavior.None means buckets are not expanded, placeholders are kept and
                    // versions are left out. The callback adds each selected item's count and size
                    // to the dialog totals.
                    var discoverItems = await DiscoverAsync(handleRef, items, ListBehavior.None, token.Token, (count, size) =>
                            {
                                context.Post(_ =>
                                    {
                                        // Discovery reports each item's count and size; the
                                        // totals grow as the items are found.
                                        dialog.TotalCount += count;
                                        dialog.TotalSize += size;
                                    }, null);
                            });

                    // After discovery the dialog switches to Run. TotalValue is 100 because Value
                    // is later set as a percentage.
                    context.Post(_ =>
                        {
                            dialog.Mode = OperationMode.Run;
                            dialog.TotalValue = 100;
                        }, null);

                    // These flags are shared by all parallel workers; they are only written inside
                    // the UI callback below, while the prompt lock is held.
                    bool skipAll = false;
                    bool overwriteAll = false;
                    // Only object items are copied. Unexpanded buckets and mount items returned by
                    // discovery are left out.
                    var objects = discoverItems.OfType<ObjectItem>().ToList();

                    // Objects are copied in parallel on the server (S3Object.CopyFromAsync); Move
                    // and Rename delete each source once its copy succeeded.
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, objects.Count), TaskHelper.Dop, async index =>
                    {
                        var item = objects[index];

                        // the name of the source item relative to the source path
                        string relativeName = GetRelativePath(item, source);

                        // Copying onto the source itself needs a new name, e.g. "report.txt"
                        // becomes "report - Copy.txt"; the subfolders of the name are kept.
                        if (source.Equals(target))
                        {
                            // For example, "docs/report.txt" has its last separator at index 4, so
                            // nameStart is 5 and the "docs/" prefix is kept in front of the new
                            // name.
                            int nameStart = relativeName.LastIndexOfAny(new[] { '/', '\\' }) + 1;
                            relativeName = string.Format("{0}{1} - {2}{3}", relativeName.Substring(0, nameStart),
                                Path.GetFileNameWithoutExtension(relativeName), Resources.Copy, Path.GetExtension(relativeName));
                        }

                        // A bucket source is shown as the localized root name; any other source is
                        // shown by its name.
                        context.Post(_ => dialog.ItemPath = string.Format("{0}:{1}", source is BucketItem ? Resources.Root : source.Name, relativeName), null);

                        var targetObject = target.GetTargetObject(relativeName);
                        // The bucket policy replaces whatever encryption settings the target
                        // object would otherwise have.
                        if (encryptionPolicy != null)
                        {
                            targetObject.Properties.Encryption = encryptionPolicy.Method;
                            targetObject.Properties.EncryptionKeyId = encryptionPolicy.KeyArn;
                        }

                        // A conflict is asked about once per object unless an earlier answer
                        // applies to all; placeholders are copied without asking.
                        bool failIfExists = !item.IsPlaceholder && !overwriteAll;
                        // The copy is retried after a Conflict when the answer is to overwrite.
                        // The retry runs with failIfExists false, so a second conflict is not
                        // raised.
                        while (true)
                        {
                            try
                            {
                                await targetObject.CopyFromAsync(item.Object, failIfExists);
                                break;
                            }
                            catch (Amazon.S3.AmazonS3Exception ex) when (ex.StatusCode == System.Net.HttpStatusCode.Conflict)
                            {
                                // The local skip starts as skipAll, so once skipping applies to
                                // all, later conflicts are skipped without a prompt.
                                bool skip = skipAll;
                                if (!skipAll && !overwriteAll)
                                {
                                    // The lock lets only one worker prompt at a time, and Send
                                    // blocks the worker until the user answers. The flags are
                                    // tested again inside because another worker may have answered
                                    // for all while this one waited.
                                    lock (context)
                                        context.Send(_ =>
                                        {
                                            if (token.IsCancellationRequested || overwriteAll || skipAll)
                                            {
                                                skip = skipAll;
                                                return;
                                            }
                                            bool dontAsk;
                                            // Cancel cancels the whole operation and Ignore skips
                                            // this object; any other result overwrites it.
                                            switch (TaskDialogHelper.RequestOverwriteObject(dialog.Handle, relativeName, out dontAsk))
                                            {
                                                case DialogResult.Cancel:
                                                    token.Cancel();
                                                    break;
                                                case DialogResult.Ignore:
                                                    skip = true;
                                                    break;
                                            }
                                            // When the user asks not to be asked again, the
                                            // current answer becomes skipAll or overwriteAll for
                                            // the remaining conflicts.
                                            skipAll = skip && dontAsk;
                                            overwriteAll = !skip && dontAsk;
                                        }, null);
                                }
                                // A cancelled prompt throws here, which ends this worker and the
                                // parallel loop.
                                token.Token.ThrowIfCancellationRequested();
                                if (skip)
                                {
                                    // A skipped object returns early: it is not counted in
                                    // progress and its source is not deleted.
                                    return;
                                }
                                failIfExists = false;
                            }
                        }

                        // A real object announces the new object. A placeholder announces its
                        // folder instead, except on Rename.
                        if (!item.IsPlaceholder)
                        {
                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ObjectItem(targetObject));
                        }
                        else if (operationType != StorageOperationType.Rename)
                        {
                            NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(target.GetTargetFolder(relativeName)));
                        }

                        // Move and Rename delete the source only after its copy succeeded. A
                        // deleted placeholder is announced as a change to its parent's children.
                        if (operationType != StorageOperationType.Copy)
                        {
                            await item.Object.DeleteAsync(false);
                            NotificationManager.ChangeNotify(item.IsPlaceholder ? NotificationEvent.ChildrenChanged : NotificationEvent.ItemDeleted,
                                item.IsPlaceholder ? item.GetParent() : item);
                        }

                        // An object without a known size counts as zero bytes.
                        var size = (ulong)item.Size.GetValueOrDefault();
                        context.Post(_ =>
                        {
                            dialog.Count++;
                            dialog.Size += size;
                            // Progress is by bytes when the total size is known, else by count.
                            // For example, 50 of 200 bytes gives 25, and with no total size 3 of 4
                            // objects gives 75. Max(1, …) guards against dividing by zero.
                            dialog.Value = dialog.TotalSize > 0 ? dialog.Size * 100 / dialog.TotalSize : dialog.Count * 100 / (ulong)Math.Max(1, objects.Count);
                            // The dialog's cancel flag is only checked here, after each object
                            // finishes.
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);
                        // Workers run in parallel, so the totals are updated with Interlocked.
                        Interlocked.Increment(ref totalCount);
                        Interlocked.Add(ref totalSize, (long)size);
                        token.Token.ThrowIfCancellationRequested();
                    }, token.Token);

                    // For Move and Rename, each selected folder is announced as deleted once all
                    // its objects have been handled.
                    if (operationType != StorageOperationType.Copy)
                    {
                        // The moved folders are gone from their old place.
                        foreach (var folder in items.OfType<FolderItem>())
                        {
                            NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, folder);
                        }
                    }

                    // The final counts replace the values built up in the dialog, but only when
                    // the operation was not cancelled.
                    if (!token.IsCancellationRequested)
                    {
                        context.Post(_ =>
                            {
                                dialog.Count = (ulong)totalCount;
                                dialog.Size = (ulong)totalSize;
                            }, null);
                    }
                }, token.Token);
            }
            catch (Exception ex)
            {
                // Cancellation ends the operation silently. Any other error halts the dialog,
                // stops its timer and shows the error message.
                if (!ex.IsCanceled())
                {
                    dialog.Mode = OperationMode.ErrorsHalted;
                    dialog.SuspendTimer();
                    TaskDialogMessageBox.Show(dialog.Handle, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                // The token and dialog are released on every path, including errors and
                // cancellation.
                token.Dispose();
                dialog.CloseDialog();
                dialog.Dispose();
            }
        }

        /// <summary>
        /// Discovers all the files in the specified <paramref name="items" />.
        /// </summary>
        /// <param name="items">The items.</param>
        /// <param name="callback">The callback to set total count and size; true to cancel.</param>
        /// <returns>The <see cref="FileSystemInfo"/>s.</returns>
        private static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            ulong totalCount = 0;
            ulong totalSize = 0;
            List<FileSystemInfo> results = new List<FileSystemInfo>();
            foreach (var item in items)
            {
                try
                {
                    var fileInfo = new FileInfo(item);
                    // An entry counts as a file only when its attribute value is positive and it
                    // is not a directory; every other path is treated as a directory.
                    if (fileInfo.Attributes > 0 && !fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        results.Add(fileInfo);
                        ++totalCount;
                        totalSize += (ulong)fileInfo.Length;
                        continue;
                    }

                    var directoryInfo = new DirectoryInfo(item);
                    results.Add(directoryInfo);
                    // The child walk reports through this lambda, which adds the reported figures
                    // to this level's totals and passes them to the caller's callback. A true
                    // answer from the top callback therefore reaches every level.
                    var childItems = DiscoverFiles(directoryInfo.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                    {
                        totalCount += count;
                        totalSize += size;
                        return callback(totalCount, totalSize);
                    });
                    // A null child result means the walk was cancelled, so this level returns null
                    // as well.
                    if (childItems == null)
                    {
                        return null; // Cancelled
                    }

                    results.AddRange(childItems);
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            // Each level reports its final totals once. A true answer means cancel, and the
            // results are then discarded.
            return callback(totalCount, totalSize) ? null : results;
        }

        /// <summary>
        /// Recursively discover all the items in the selected <paramref name="items" />.
        /// </summary>
        /// <param name="owner">The window owner.</param>
        /// <param name="items">The items.</param>
        /// <param name="behavior">The behavior.</param>
        /// <param name="token">The cancellation token.</param>
        /// <param name="callback">The callback when an item is found.</param>
        /// <returns>Awaitable task.</returns>
        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            // The flags are read once; IncludeVersions is passed on to the hierarchy listing.
            bool skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            bool expandBuckets = behavior.HasFlag(ListBehavior.ExpandContainers);
            bool includeVersions = behavior.HasFlag(ListBehavior.IncludeVersions);
            List<ICloudItem> result = new List<ICloudItem>();
            foreach (ICloudItem item in items)
            {
                ulong increment = 0;
                ulong incrementSize = 0;
                // Folders are always expanded. Buckets are only expanded with ExpandContainers;
                // otherwise the bucket itself is returned.
                if (item is BucketItem || item is FolderItem)
                {
                    if (item is FolderItem || expandBuckets)
                    {
                        // If we are expanding a bucket, we use flatten hierarchy to get the items instead of recursion
                        var children = item is BucketItem ? await ((BucketItem)item).Bucket.ListObjectsHierarchyAsync(includeVersions) : await ((FolderItem)item).Folder.ListObjectsHierarchyAsync(includeVersions);
                        // The versions of one key form a group, and its newest version decides
                        // what happens. With SkipPlaceholders, a group whose newest version is a
                        // placeholder or delete marker is dropped. Otherwise every version is
                        // returned, but only a real newest version adds to the count and size. For
                        // example, three versions of a 5-byte object give three items, a count of
                        // 1 and a size of 5.
                        foreach (var files in children.OfType<S3Object>().ToLookup(x => x))
                        {
                            var newestVersion = files.OrderByDescending(x => x.Properties.LastModified).FirstOrDefault();
                            if (newestVersion != null)
                            {
                                if (!skipPlaceholder || (!newestVersion.IsPlaceholder && !newestVersion.Properties.IsDeleteMarker))
                                {
                                    foreach (S3Object version in files)
                                    {
                                        result.Add(new ObjectItem(version));
                                    }

                                    if (!newestVersion.IsPlaceholder && !newestVersion.Properties.IsDeleteMarker)
                                    {
                                        ++increment;
                                        incrementSize += (ulong)newestVersion.Properties.Length.GetValueOrDefault();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Add(item);
                    }
                }
                else if (item is ObjectItem)
                {
                    // A selected object is returned as is and counted once with its own size.
                    result.Add(item);
                    ++increment;
                    incrementSize += (ulong)item.Size.GetValueOrDefault();
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);
                    ++increment;
                    incrementSize += (ulong)((IMountItem)item).MountInfo.Size.GetValueOrDefault();
                }
                else if (item is MountFolderItem)
                {
                    string prefix = ((MountFolderItem)item).MountInfo.Prefix;
                    // A mount folder is expanded to the files beneath its prefix, flattened, and
                    // each file is counted.
                    foreach (var ch in await ((MountFolderItem)item).MountPoint.ListAsync(prefix, ListBehavior.FlattenHierarchy | ListBehavior.Files, token))
                    {
                        result.Add(ch);
                        ++increment;
                        incrementSize += (ulong)ch.Size.GetValueOrDefault();
                    }
                }

                // The callback gets this item's increments, not running totals, so the caller has
                // to add them up, as CopyMoveAsync does.
                if (callback != null)
                {
                    callback(increment, incrementSize);
                }

                // Cancellation is only checked between selected items, so a large listing already
                // in progress finishes first.
                token.ThrowIfCancellationRequested();
            }

            return result;
        }
        #endregion
    }
}
