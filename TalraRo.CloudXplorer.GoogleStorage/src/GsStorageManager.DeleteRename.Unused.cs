/*
 * Deletes Google Storage buckets and objects, and renames an object by copying it under the new
 * name and then deleting the original. RemoveItemsAsync merges the selected buckets and objects,
 * groups them by URI host and works through each group in parallel. For each item it reports
 * progress, may ask the user whether other selected versions should go too, deletes, and sends a
 * change notification. RenameItemAsync runs its copy and delete on a worker task while a modal
 * progress dialog holds the UI thread. Both methods use the SynchronizationContext captured from
 * the calling thread to run dialog code on that thread.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {
        #region IStorageManager Members

        /// <summary>
        /// Deletes the items.
        /// </summary>
        /// <param name="messageFilter">The message filter.</param>
        /// <param name="items">The items.</param>
        /// <param name="allowUndo">if set to <c>true</c> [allow undo].</param>
        /// <param name="dialog">The operation progress dialog handling the operation.</param>
        /// <param name="token">The cancellation token.</param>
        public async Task RemoveItemsAsync(IMessageFilter messageFilter,
            IEnumerable<ICloudItem> items,
            bool allowUndo,
            OperationsProgressDialog dialog,
            CancellationTokenSource token)
        {
            // Captured on the calling thread so the parallel workers below can run progress
            // updates and prompts through context.Send.
            var context = SynchronizationContext.Current;
            // ShowVersions is read once here, so every item in this call is filtered by the same
            // setting.
            var includeHidden = this.ShowVersions;
            // Buckets and objects become one sequence of IGsItem grouped by host, and each group
            // is processed in parallel with the others.
            var groups = items.OfType<BucketItem>().Select(x => x.Bucket)
                .Concat(items.OfType<ObjectItem>().Select(x => x.Object)).Cast<IGsItem>().GroupBy(x => x.UriBuilder.Uri.Host);

            await ParallelHelper.ForEachAsync(groups, group =>
            {
                // These "apply to all" flags are shared by every worker in one host group, so a
                // choice made at one prompt stops prompts for the rest of that group only.
                bool skipAll = false, includeAll = false, excludeAll = false;
                return ParallelHelper.ForEachAsync(group, TaskHelper.Dop, async item =>
                {
                    // Gathers every selected entry that matches this item, such as several
                    // selected versions of one object; if none match, the item is passed over.
                    var list = items.Where(x => x.Matches(item)).ToList();

                    if (list.Count > 0)
                    {
                        token.Token.ThrowIfCancellationRequested();

                        try
                        {
                            ICloudItem reportItem = list[0];
                            if (reportItem is ObjectItem)
                            {
                                // The newest generation stands for the object, so with generations
                                // 5 and 9 selected, generation 9 is reported and handled.
                                reportItem = list.Cast<ObjectItem>().OrderByDescending(x => x.Object.Properties.Generation).First();
                            }
                            // Placeholders are not shown in the progress dialog.
                            if (reportItem is BucketItem || (reportItem is ObjectItem && !((ObjectItem)reportItem).IsPlaceholder))
                            {
                                context.Send(e => UpdateDeleteProgress(dialog, token, reportItem), null);
                            }
                            token.Token.ThrowIfCancellationRequested();

                            if (reportItem is BucketItem)
                            {
                                var bucket = ((BucketItem)reportItem).Bucket;

                                // All object versions in the bucket are listed and deleted in
                                // parallel first, because Google Cloud Storage only deletes an
                                // empty bucket.
                                var versions = (await bucket.ListVersionsAsync(null, true)).OfType<GsObject>().ToList();
                                if (versions.Count > 0)
                                {
                                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, versions.Count), TaskHelper.Dop, x =>
                                    {
                                        token.Token.ThrowIfCancellationRequested();
                                        return versions[x].DeleteAsync();

                                    }, token.Token);
                                }
                                await bucket.DeleteAsync();

                                NotificationManager.ChangeNotify(NotificationEvent.FolderDeleted, reportItem);
                            }
                            else
                            {
                                var obj = ((ObjectItem)reportItem).Object;

                                // When versions are hidden, a representative that is not live is
                                // left alone, with no delete and no notification.
                                if (!includeHidden && obj.Properties.IsLive.HasValue && !obj.Properties.IsLive.Value)
                                {
                                    return;
                                }

                                bool skip = false, include = false;
                                // Exclude starts true, so with no prompt, or with an answer other
                                // than Cancel, Ignore or Yes, only the representative is deleted.
                                bool exclude = true;
                                // The prompt appears only when no "apply to all" choice exists
                                // yet, the item is not a placeholder, and more than one matching
                                // entry is selected.
                                if (!skipAll && !includeAll && !excludeAll && !obj.IsPlaceholder && list.Count > 1)
                                {
                                    // The lock makes parallel workers queue for the prompt, and
                                    // the flags are checked again inside in case a worker that
                                    // went first already set an "apply to all" choice.
                                    lock (context)
                                    {
                                        context.Send(e =>
                                        {
                                            if (token.IsCancellationRequested || skipAll || includeAll || excludeAll)
                                            {
                                                return;
                                            }
                                            bool delAll;
                                            // Cancel stops the whole operation, Ignore skips this
                                            // object, and Yes deletes every matching version.
                                            switch (TaskDialogHelper.RequestDeleteVersions(dialog.Handle, obj.Path, out delAll))
                                            {
                                                case DialogResult.Cancel:
                                                    token.Cancel();
                                                    break;
                                                case DialogResult.Ignore:
                                                    skip = true;
                                                    break;
                                                case DialogResult.Yes:
                                                    include = true;
                                                    break;
                                            }

                                            // Because exclude is always true here, excludeAll
                                            // follows delAll for any answer; the include branch is
                                            // tested first, so Yes with delAll still deletes every
                                            // version.
                                            skipAll = skip && delAll;
                                            includeAll = include && delAll;
                                            excludeAll = exclude && delAll;
                                        }, null);
                                    }
                                    // Throws here once the user has chosen Cancel at the prompt.
                                    token.Token.ThrowIfCancellationRequested();
                                }

                                if (!skip && !skipAll)
                                {
                                    // Placeholders always have all their matching entries deleted,
                                    // through this.Delete.
                                    if (include || includeAll || obj.IsPlaceholder)
                                    {
                                        await ParallelHelper.ForEachAsync(list, TaskHelper.Dop, this.Delete, token.Token);
                                    }
                                    else if (exclude || excludeAll)
                                    {
                                        // Only the representative is deleted; the flag is true
                                        // when undo is off or the object is already not live.
                                        await obj.DeleteAsync(!allowUndo || (obj.Properties.IsLive.HasValue && !obj.Properties.IsLive.Value));
                                    }
                                }
                                else
                                {
                                    return;
                                }

                                // Removing a placeholder is reported as a folder deletion on its
                                // parent.
                                if (obj.IsPlaceholder)
                                {
                                    NotificationManager.ChangeNotify(NotificationEvent.FolderDeleted, reportItem.GetParent());
                                }
                                else
                                {
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, reportItem);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Cancellation ends the whole operation, while any other failure is
                            // logged and affects only this item.
                            if(ex is OperationCanceledException)
                            {
                                throw;
                            }
                            Log.Exception(ex);
                        }
                    }
                });
            }, token.Token);
        }

        /// <summary>
        /// Renames the specified item.
        /// </summary>
        /// <param name="item">The item to rename.</param>
        /// <param name="destinationName">The new name.</param>
        public async Task RenameItemAsync(ICloudItem item, string destinationName)
        {
            // Only ObjectItem is handled; any other item type throws InvalidCastException at this
            // cast.
            var obj = (ObjectItem)item;
            var oldObj = obj.Object;
            // The target uses the same client and parent with the new name.
            var newObj = new GsObject(oldObj.Client, destinationName, oldObj.Parent);
            var context = SynchronizationContext.Current;
            var source = item.GetParent();
            var dialog = new OperationsProgressDialog();
            dialog.Mode = OperationMode.Rename;
            dialog.Source = this.StorageDescriptor.ShortName;
            dialog.Target = this.StorageDescriptor.ShortName;
            dialog.TotalCount = 1;
            dialog.TotalSize = (ulong)oldObj.Properties.Length;
            dialog.Path = newObj.FriendlyUri.ToString();
            dialog.Cancellable = true;
            var token = new CancellationTokenSource();
            dialog.Tag = token;
            // The work runs on the thread pool so that ShowDialog can run its modal loop on the UI
            // thread, and context.Send calls are served by that loop.
            var worker = Task.Run(async () =>
            {
                context.Send(e =>
                {
                    dialog.ItemPath = string.Format("{0}:{1}",
                        source is BucketItem || source is AccountItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10),
                        new GsStorageManager().GetRelativePath((ObjectItem)item, source));
                    // The dialog's cancel state is read only here, before the copy begins.
                    if (dialog.IsCancelled)
                    {
                        token.Cancel();
                    }
                }, null);
                token.Token.ThrowIfCancellationRequested();
                // The copy happens before the delete, so if the copy throws, the original object
                // is still in place.
                await newObj.CopyFromAsync(oldObj, true);
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ObjectItem(newObj));
                token.Token.ThrowIfCancellationRequested();
                await oldObj.DeleteAsync(false);
                NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
            });
            // This continuation runs whether the worker succeeds, fails or is cancelled, and it
            // closes the dialog so that ShowDialog returns.
            worker.ContinueWith(t => context.Post(e => dialog.Close(), null));
            dialog.ShowDialog((IWin32Window)null);
            // Awaiting after the dialog has closed passes any exception or cancellation from the
            // worker on to the caller.
            await worker;
        }

        #endregion
    }
}
