/*
 * Deletes buckets and objects, including their stored versions, and renames buckets and objects,
 * reporting progress through an OperationsProgressDialog. Each operation runs its storage calls
 * inside Task.Run and updates the dialog, or asks the user something, through the dialog's
 * Context. Cancellation flows one way: the code reads the dialog's IsCancelled flag inside those
 * context callbacks, calls Cancel on the dialog's token, and then checks the token right after.
 * The change notifications sent at the end of each step tell the rest of the application which
 * items were created, deleted or need their children reloaded.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Mount;

namespace TalraRo.CloudXplorer.AmazonS3
{
    public partial class S3StorageManager : IStorageManager
    {
        /// <summary>
        /// Deletes source and, when it is a bucket, everything in it. Items are first counted so
        /// the dialog can show totals, then handled one group of versions at a time. If the count
        /// is already known, the caller passes it in and the walk is skipped.
        /// </summary>
        private async Task DeleteItemAsync(
            ulong? knownSize,
            ulong? knownCount,
            ICloudItem source,
            OperationsProgressDialog dialog,
            bool includeHidden,
            bool allowUndo)
        {
            var context = dialog.Context;
            CancellationTokenSource token = dialog.Token;

            // Sets the dialog's update interval to 500 milliseconds for this operation.
            dialog.SetInterval(TimeSpan.FromMilliseconds(500));

            // The counting, the deletes and the waits all run inside Task.Run, and every dialog
            // update goes back through context.Send.
            await Task.Run(async () =>
            {
                var itemsCount = 0;
                var itemsSize = 0L;

                // Both known values are needed to skip the walk. If either one is null, the count
                // and size are rebuilt by calling DoDeleteCallback on source itself and then on
                // every object that WalkObjectsAsync reports.
                if (knownCount == null || knownSize == null)
                {
                    CancellationToken ct = token.Token;
                    DoDeleteCallback(source, ref itemsCount, ref itemsSize, ct);

                    await WalkObjectsAsync(source, false, true, (it, path, newly) =>
                    {
                        DoDeleteCallback(it, ref itemsCount, ref itemsSize, ct);
                        return false;
                    });
                }
                else
                {
                    // The caller's unsigned totals are narrowed to the int and long that the
                    // counting path would have produced.
                    itemsCount = (int)knownCount.Value;
                    itemsSize = (long)knownSize.Value;
                }
                // The totals are added to the dialog rather than assigned, so several calls can
                // share one dialog. The dialog's cancel flag is copied into the token here and
                // acted on just after Send returns.
                context.Send(_ =>
                {
                    dialog.TotalCount += (ulong)itemsCount;
                    dialog.TotalSize += (ulong)itemsSize;

                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);
                token.Token.ThrowIfCancellationRequested();

                // An account item is only counted. Nothing is deleted for it.
                if (source is AccountItem)
                    return;

                IEnumerable<ICloudItem> group = new[] { source };

                bool skipAll = false,
                    includeAll = false,
                    excludeAll = false;

                // Each group that comes back is treated as all the versions of one item. Every
                // version in a group is passed to a bulk delete together.
                var grouped = GetGroupedVersions(ref group);

                // The groups are processed at the same time. skipAll, includeAll and excludeAll
                // are shared by all of them, which is why the prompt below is guarded by a lock.
                await Task.WhenAll(grouped.Select(async grp =>
                {
                    var items = grp.ToList();

                    if (items.Count <= 0)
                    {
                        return;
                    }

                    token.Token.ThrowIfCancellationRequested();

                    try
                    {
                        // If no better candidate is found, the group's first entry is used.
                        var currItem = items[0];

                        if (currItem is ObjectItem)
                        {
                            // Picks the newest version that is not a delete marker. For example,
                            // with versions at t1 < t2 and a delete marker at t3, the version from
                            // t2 is chosen. If every entry is a delete marker, items[0] stays.
                            var newObj = items
                                .Cast<ObjectItem>()
                                .Where(x => !x.Object.Properties.IsDeleteMarker)
                                .OrderByDescending(x => x.Object.Properties.LastModified)
                                .FirstOrDefault();

                            if (newObj != null)
                            {
                                currItem = newObj;
                            }
                        }

                        // Progress is reported only for buckets and real objects. Placeholders and
                        // delete markers are deleted without moving the counters.
                        if (currItem is BucketItem || (currItem is ObjectItem && !((ObjectItem)currItem).IsPlaceholder && !((ObjectItem)currItem).Object.Properties.IsDeleteMarker))
                        {
                            context.Send(_ =>
                            {
                                // The path shows the Root label when deleting from a bucket or
                                // account. Otherwise it shows the source name shortened to 10
                                // characters, followed by the path relative to source.
                                dialog.ItemPath = string.Format("{0}:{1}", (source is BucketItem || source is AccountItem ? Properties.Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10)), currItem is BucketItem ? currItem.Name : GetRelativePath((ObjectItem)currItem, source));

                                if (dialog.TotalCount > 0)
                                {
                                    // The percentage is taken from Count before this item is
                                    // added, so it shows finished items only. For example, Count 3
                                    // of TotalCount 12 gives 25.
                                    dialog.Value = dialog.Count * 100 /
                                        dialog.TotalCount;
                                }

                                dialog.Size += (ulong)currItem.Size.GetValueOrDefault();
                                dialog.Count += 1;

                                if (dialog.IsCancelled)
                                {
                                    token.Cancel();
                                }
                            }, null);
                        }

                        token.Token.ThrowIfCancellationRequested();

                        // A bucket is emptied before it is deleted. The listing is filtered to
                        // S3Object entries, bulk-deleted if there are any, and then the bucket
                        // itself is removed.
                        if (currItem is BucketItem)
                        {
                            S3Bucket bucket = ((BucketItem)currItem).Bucket;

                            var delItems = await bucket.ListObjectsAsync(null, null, false, true, true);

                            var list = delItems.OfType<S3Object>().ToList();

                            if (list.Count > 0)
                            {
                                await bucket.BulkDeleteAsync(list, true);
                            }

                            await bucket.DeleteAsync();

                            NotificationManager.ChangeNotify(
                                NotificationEvent.ChildrenReset,
                                currItem);
                        }
                        else
                        {
                            var obj = ((ObjectItem)currItem).Object;

                            // Versions marked explicitly as not live are left alone unless hidden
                            // items were asked for. A null IsLive counts as live.
                            if (!includeHidden)
                            {
                                if (obj.Properties.IsLive.HasValue && !obj.Properties.IsLive.Value)
                                {
                                    return;
                                }
                            }

                            bool skip = false,
                                include = false;
                            // exclude is never cleared, so whenever no other choice wins, only the
                            // current version is deleted. It also means excludeAll ends up equal
                            // to applyToAll.
                            bool exclude = true;

                            // The user is asked only while no apply-to-all answer exists, and only
                            // for a real object that has more than one non-marker version.
                            if (!skipAll && !includeAll && !excludeAll && !obj.IsPlaceholder && !obj.Properties.IsDeleteMarker)
                            {
                                if (items.Cast<ObjectItem>().Where(x => !x.Object.Properties.IsDeleteMarker).Count() > 1)
                                {
                                    // The lock makes concurrent groups ask one at a time. The
                                    // flags are tested again inside the lock because another group
                                    // may have set an apply-to-all answer while this one waited.
                                    lock (context)
                                    {
                                        if (!skipAll && !includeAll && !excludeAll)
                                        {
                                            bool applyToAll = false;

                                            context.Send(_ =>
                                            {
                                                // If an earlier answer cancelled the operation, no
                                                // further questions are shown.
                                                if (token.IsCancellationRequested)
                                                    return;

                                                // Yes deletes every version and Ignore skips the
                                                // item. Cancel stops the whole operation. Any other
                                                // answer keeps the defaults, so only the current
                                                // version is deleted.
                                                switch (TaskDialogHelper.RequestDeleteVersions(dialog.Handle, obj.Path, out applyToAll))
                                                {
                                                    case DialogResult.Yes:

                                                        include = true;
                                                        break;

                                                    case DialogResult.Cancel:

                                                        token.Cancel();
                                                        break;

                                                    case DialogResult.Ignore:

                                                        skip = true;
                                                        break;
                                                }
                                            }, null);

                                            // These flags are written only when applyToAll was
                                            // ticked. Later groups then reuse the answer without
                                            // asking.
                                            skipAll = skip & applyToAll;
                                            includeAll = include & applyToAll;
                                            excludeAll = exclude & applyToAll;
                                        }
                                    }

                                    token.Token.ThrowIfCancellationRequested();
                                }
                            }

                            // A skipped item gets no delete and no notification.
                            if (skip | skipAll)
                            {
                                return;
                            }

                            // include takes priority over exclude, because both can be true after
                            // a Yes. Placeholders and delete markers always have their whole group
                            // removed. The second argument is true only when undo is not allowed.
                            if ((include | includeAll) || obj.IsPlaceholder || obj.Properties.IsDeleteMarker)
                            {
                                await obj.Bucket.BulkDeleteAsync(items.Cast<ObjectItem>().Select(x => x.Object), !allowUndo);
                            }
                            else if (exclude | excludeAll)
                            {
                                // Only the chosen version is deleted. The flag is true when undo
                                // is disallowed or when the version is explicitly not live.
                                await obj.DeleteAsync(!allowUndo || 
                                    (obj.Properties.IsLive.HasValue && !obj.Properties.IsLive.Value));
                            }

                            // Removing a placeholder changes how the parent lists its children, so
                            // the parent is reset. Any other object is reported as deleted.
                            if (obj.IsPlaceholder)
                            {
                                NotificationManager.ChangeNotify(
                                    NotificationEvent.ChildrenReset,
                                    currItem.GetParent());
                            }
                            else
                            {
                                NotificationManager.ChangeNotify(
                                    NotificationEvent.ItemDeleted,
                                    currItem);
                            }
                        }
                    }
                    catch (Exception err)
                    {
                        // Cancellation is rethrown so that Task.WhenAll, and so the caller, sees
                        // it. Any other failure is logged, and the remaining groups carry on.
                        if (err is OperationCanceledException)
                        {
                            throw;
                        }

                        Log.Exception(err);
                    }
                }));
            });
        }

        /// <summary>
        /// Asks for a new name and then renames a bucket, an object held by a bucket item, or an
        /// object item. S3 has no rename, so a rename is done as a copy to the new name followed by
        /// a delete of the old one.
        /// </summary>
        private async Task RenameItemAsync(
            ICloudItem item, 
            OperationsProgressDialog dialog)
        {
            var n = item.Name;

            if (item is BucketItem)
            {
                var bucket = (BucketItem)item;

                // A bucket item with no Object stands for the bucket itself, so its bucket name is
                // shown. Otherwise the object's key is shown.
                n = bucket.Object == null
                    ? bucket.Bucket.Name
                    : bucket.Object.Key;
            }

            // The rename prompt is shown before Task.Run, on the calling thread. Closing it
            // without OK ends the method with nothing changed.
            var dlg = new RenameDialog { RenamingItem = n };

            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            var s = dlg.NewName;

            dialog.ItemPath = n;

            await Task.Run(async () =>
            {
                var context = dialog.Context;

                dialog.SetInterval(TimeSpan.FromMilliseconds(500));

                if (item is BucketItem)
                {
                    var bucktItem = (BucketItem)item;

                    // Renaming the bucket itself: the bucket is copied to the new name, then the
                    // old bucket is deleted and dropped from the local list. The list entry is
                    // found by b, the name captured before the copy.
                    if (bucktItem.Object == null)
                    {
                        string b = bucktItem.Bucket.Name;

                        dialog.TotalCount = 1;

                        S3OperationHelper.PerformOperation(
                            context,
                            Owner,
                            dialog,
                            MessageTitle,
                            (_0, _1, _2, _3) => bucktItem.Bucket.CopyFrom(s, true),
                            (_0, _1, _2, _3) =>
                            {
                                bucktItem.Bucket.Delete();
                                RemoveBucket(b);
                            });
                    }
                    else
                    {
                        string k = bucktItem.Object.Key;

                        // A leading slash is removed so that the new name is used as a key
                        // relative to the bucket root.
                        if (s.StartsWith("/"))
                        {
                            s = s.Substring(1);
                        }

                        ObjectItem existingItem = null;

                        // Looks for an object that already has the new name in the root bucket. If
                        // the lookup fails, the error is logged and shown, and the dialog is left
                        // in the Error state.
                        try
                        {
                            existingItem = SearchObject(
                                ((BucketItem)bucktItem.GetRoot()).Bucket,
                                s);
                        }
                        catch (Exception err)
                        {                                
                            Log.Exception(err);

                            dialog.State = ProgressDialogState.Error;

                            context.Send(_ =>
                            {
                                            TaskDialogHelper.ShowError(
                                                dialog.Handle,
                                                string.Format(
                                                    Properties.Resources
                                                        .S0_CouldNotCompleteS1Because2,
                                                    Properties.Resources.Renaming,
                                                    n,
                                                    err.Message),
                                                err);
                            }, null);

                            return;
                        }

                        // An existing object with the target name stops the rename, so nothing is
                        // overwritten.
                        if (existingItem != null)
                        {
                            context.Send(_ =>
                            {
                                            TaskDialogHelper.ShowError(
                                                dialog.Handle,
                                                string.Format(
                                                    Properties.Resources
                                                        .S0_CouldNotCompleteS1Because2,
                                                    Properties.Resources.Renaming,
                                                    n,
                                                    string.Format(
                                                        Properties.Resources
                                                            .ObjectS0AlreadyExists,
                                                        s)));
                            }, null);

                            dialog.State = ProgressDialogState.Error;
                            return;
                        }

                        CancellationTokenSource token = dialog.Token;

                        CloudOperationHelper.PerformOperation(
                            dialog.Handle,
                            bucktItem,
                            n,
                            bck =>
                            {
                                // The new object keeps the old one's storage class and encryption.
                                // The old object is deleted only after CopyFrom returns.
                                var newObj = new S3Object(s, bucktItem.Object.Bucket);

                                newObj.Properties.StorageClass = bucktItem.Object.Properties.StorageClass;
                                newObj.Properties.Encryption = bucktItem.Object.Properties.Encryption;
                                newObj.CopyFrom(bucktItem.Object, true);

                                bucktItem.Object.Delete(true);
                            },
                            () =>
                            {
                                ICloudItem itm = null;
                                
                                // Looks up the renamed object once the copy is done, until it is
                                // found or the token is cancelled. A failure is logged and gives
                                // null.
                                try
                                {
                                    itm = GetOrWaitForObject(
                                        ((BucketItem)bucktItem.GetRoot()).Bucket,
                                        s,
                                        token.Token);
                                }
                                catch (Exception err)
                                {
                                    Log.Exception(err);
                                }
                                
                                return itm;
                            },
                            ItemOperation.Renaming);
                    }
                }
                else if (item is ObjectItem)
                {
                    var obj = (ObjectItem)item;

                    // A placeholder is renamed with MoveDirectory, using the old key and the name
                    // as typed. No existence check is done on this path.
                    if (obj.IsPlaceholder)
                    {
                        obj.Bucket.MoveDirectory(
                            obj.Key,
                            s);
                    }
                    else
                    {
                        // Same check for an existing target as in the bucket-item case, with the
                        // same error handling.
                        ObjectItem existingItem = null;

                        try
                        {
                            existingItem = SearchObject(
                                ((BucketItem)obj.GetRoot()).Bucket,
                                s);
                        }
                        catch (Exception err)
                        {
                            Log.Exception(err);

                            dialog.State = ProgressDialogState.Error;

                            context.Send(_ =>
                            {
                                TaskDialogHelper.ShowError(
                                    dialog.Handle,
                                    string.Format(
                                        Properties.Resources
                                            .S0_CouldNotCompleteS1Because2,
                                        Properties.Resources.Renaming,
                                        n,
                                        err.Message),
                                        err);
                            }, null);

                            return;
                        }

                        if (existingItem != null)
                        {
                            context.Send(_ =>
                            {
                                TaskDialogHelper.ShowError(
                                    dialog.Handle,
                                    string.Format(
                                        Properties.Resources
                                            .S0_CouldNotCompleteS1Because2,
                                        Properties.Resources.Renaming,
                                        n,
                                        string.Format(
                                            Properties.Resources
                                                .ObjectS0AlreadyExists,
                                            s)));
                            }, null);

                            dialog.State = ProgressDialogState.Error;
                            return;
                        }

                        CancellationTokenSource token = dialog.Token;

                        ICloudItem source = item.GetParent();
                        var oldObj = obj.Object;
                        var newObj = new S3Object(s, oldObj.Bucket);

                        // Shows the path in the same form used by the delete operation, then
                        // passes any cancel request on to the token before the copy begins.
                        context.Send(_ =>
                        {
                            dialog.ItemPath = string.Format("{0}:{1}", (source is BucketItem || source is AccountItem ? Properties.Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10)), GetRelativePath(obj, source));

                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);
                        token.Token.ThrowIfCancellationRequested();

                        // Storage class and encryption are set on the new object before the copy,
                        // so they carry over to it.
                        newObj.Properties.StorageClass = oldObj.Properties.StorageClass;
                        newObj.Properties.Encryption = oldObj.Properties.Encryption;
                        await newObj.CopyFromAsync(oldObj, true);

                        // ItemCreated is sent before the old object is deleted. If that delete
                        // throws, the copy is left in place and has already been announced.
                        NotificationManager.ChangeNotify(
                            NotificationEvent.ItemCreated,
                            new ObjectItem(newObj));

                        await oldObj.DeleteAsync(true);

                        NotificationManager.ChangeNotify(
                            NotificationEvent.ItemDeleted,
                            item);
                    }
                }

                // Only branches that finish normally reach this line. The error paths above return
                // early and leave the dialog in the Error state.
                dialog.State = ProgressDialogState.Finished;
            });
        }
    }
}
