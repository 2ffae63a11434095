/*
 * Deletes the cloud items a user selected: buckets, objects with all their versions, and whatever
 * lies beneath them. The method first asks for confirmation and then works out the count and size
 * of the items so the progress dialog can show totals. It then deletes the items in parallel and
 * finally drops the cache entry for the source item. Every dialog update runs through the captured
 * SynchronizationContext. A Cancel click, or a No answer, trips the shared
 * CancellationTokenSource, and the next ThrowIfCancellationRequested checkpoint ends the run by
 * throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {

        private async Task DeleteItemsAsync(SynchronizationContext context, OperationsProgressDialog dialog, string query,
            CancellationTokenSource cancel, ICloudItem[] items, bool includeHidden, HandleRef handleRef, ICloudItem source) {

            // Send blocks until the UI thread answers, so the check on the next line already sees
            // the user's choice.
            context.Send(_ => {
                if (TaskDialogMessageBox.Show(dialog.Handle, query, Resources.CloudXplorer, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes) {
                    cancel.Cancel();
                }
            }, null);

            cancel.Token.ThrowIfCancellationRequested();

            var discovered = new List<ICloudItem>();

            // Selected object items are expanded here by listing their folder, or the bucket root
            // when they have no parent. The listing is not passed through DiscoverAsync.
            var versioned = items.OfType<ObjectItem>().ToList();
            if (versioned.Count > 0) {
                var objLookup = versioned.ToLookup(ox => ox);
                var objs2 = versioned[0].Object.Parent == null ?
                    (from x in await versioned[0].Object.Bucket.ListObjectsAsync(null, null, true, false, true) select x) :
                    (from x in await versioned[0].Object.Parent.ListObjectsAsync(true, false, true) select x);
                // Keeps only the listed entries equal to a selected item. Through this equality,
                // several listed entries can fall under one selected item and be gathered into one
                // lookup group.
                discovered.AddRange(
                    from x in
                        objs2.OfType<GsObject>().Select(z => new ObjectItem(z)).Where(q => objLookup.Contains(q))
                    select x);

                // Each group counts once, judged by its entry with the highest Generation. A group
                // whose newest entry is a ghost counts only when includeHidden is set.
                var itemsCount =
                    discovered.ToLookup(j => j)
                        .Where(
                            x => {
                                var latest = x.Cast<ObjectItem>().OrderByDescending(y => y.Object.Properties.Generation).FirstOrDefault();
                                return latest != null && (includeHidden || !latest.IsGhost);
                            })
                        .Count();
                // The size comes from the same newest entry, with a null Size taken as 0. For
                // example, versions of 5 and 8 bytes at generations 1 and 2 add 8, not 13.
                var itemsSize =
                    discovered.ToLookup(j => j)
                        .Select(
                            x => {
                                var latest = x.Cast<ObjectItem>().OrderByDescending(y => y.Object.Properties.Generation).FirstOrDefault();
                                return latest != null && (includeHidden || !latest.IsGhost) ? latest.Size ?? 0 : 0L;
                            })
                        .Sum();

                context.Send(e => {

                    dialog.TotalCount += (ulong) itemsCount;
                    dialog.TotalSize += (ulong) itemsSize;
                    if (dialog.IsCancelled) {
                        cancel.Cancel();
                    }

                }, null);

                cancel.Token.ThrowIfCancellationRequested();


            }

            var its = items.Where(x => !(x is ObjectItem)).ToArray();

            // DiscoverAsync expands every other kind of item, including versions. It reports
            // counts and sizes as it goes through this callback, which also passes a Cancel click
            // on to the token.
            discovered.AddRange(await DiscoverAsync(handleRef, its, ListBehavior.IncludeVersions, cancel.Token, (inc, incSize) => context.Send(_ => {
                dialog.TotalCount += inc;
                dialog.TotalSize += incSize;
                if (dialog.IsCancelled) {
                    cancel.Cancel();
                }
            }, null)));

            cancel.Token.ThrowIfCancellationRequested();

            bool skipAll = false;
            bool includeAll = false;
            bool excludeAll = false;

            // TotalValue 100 makes Value a percentage, which each item sets below.
            context.Send(_ => {
                dialog.Mode = OperationMode.Run;
                dialog.ShowsTimeRemaining = true;
                dialog.DisplaysTargetPath = false;
                dialog.TotalValue = 100;
            }, null);

            // Handles one lookup group. The key stands for the item, and the group holds every
            // discovered entry equal to it, so all versions of an object are deleted together.
            async Task DeleteItem(IGrouping<ICloudItem, ICloudItem> grp) {
                var item = grp.Key;

                if (item != source) {
                    context.Send(e => {
                        dialog.ItemPath = string.Format("{0}:{1}", source is BucketItem || source is AccountItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), item is BucketItem ? item.Name : new GsStorageManager().GetRelativePath((ObjectItem) item, source));
                        // The percentage uses the count before this item is added, so the 4th of
                        // 10 items shows 30. The guard avoids dividing by zero when nothing was
                        // counted.
                        if (dialog.TotalCount > 0) dialog.Value = (dialog.Count * 100) / dialog.TotalCount;
                        dialog.Size += (ulong) (item.Size ?? 0);
                        dialog.Count++;
                        if (dialog.IsCancelled) {
                            cancel.Cancel();
                        }
                    }, null);
                }
                cancel.Token.ThrowIfCancellationRequested();
                if (skipAll) return;

                if (item is ObjectItem) {
                    // Versions are deleted concurrently. A failed deletion is logged and
                    // swallowed, so one bad version does not stop the others or the remaining
                    // groups.
                    await ParallelHelper.ForEachAsync(grp, TaskHelper.Dop, async objVersion => {
                        cancel.Token.ThrowIfCancellationRequested();
                        try {
                            await ((ObjectItem) objVersion).Object.DeleteAsync(true);
                        }
                        catch (Exception x) {
                            Log.Exception(x);
                        }
                    }, cancel.Token);
                }
                else if (item is BucketItem) {
                    var bkt = ((BucketItem) item).Bucket;
                    // Retries the bucket deletion until it succeeds, until an error other than
                    // "bucket not empty" occurs, or until cancellation. After each "not empty"
                    // error, the bucket's contents are listed and deleted, and deletion is tried
                    // again.
                    while (true) {
                        context.Send(_ => {
                            if (dialog.IsCancelled) {
                                cancel.Cancel();
                            }
                        }, null);
                        cancel.Token.ThrowIfCancellationRequested();
                        try {
                            await bkt.DeleteAsync();
                            break;
                        }
                        catch (GoogleStorageException x) {
                            if (!x.Message.Contains(
                                "The bucket you tried to delete is not empty. You must delete all versions")) {
                                Log.Exception(x);
                                break;
                            }
                        }

                        var objects = await bkt.ListObjectsAsync(null, null, false, true, true);
                        var objVersions = objects.OfType<GsObject>().ToList();
                        // Iterates by index over the listed versions and deletes them
                        // concurrently. Storage errors are logged, so the loop goes on to try the
                        // bucket deletion again.
                        await ParallelHelper.ForEachAsync(Enumerable.Range(0, objVersions.Count), TaskHelper.Dop, async idx => {
                            try {
                                await objVersions[idx].DeleteAsync(true);
                            }
                            catch (GoogleStorageException x) {
                                Log.Exception(x);
                            }
                        }, cancel.Token);
                    }
                }
            }

            // Groups run in parallel under the same degree of parallelism, and cancelling the
            // token stops further groups.
            await ParallelHelper.ForEachAsync(
                discovered.ToLookup(x => x), TaskHelper.Dop,
                DeleteItem,
                cancel.Token);

            // Runs only when no cancellation was thrown. It removes the cache entry for the source
            // item so that stale contents are not served from the cache.
            Cache.Remove(CacheHelper.GetCacheKey(source));
        }
    }
}
