/*
 * Totals the logical size and the stored size of mounted items for a properties view. Both totals
 * are reset to zero, and then a worker task visits each item. A blob reports its own two sizes. A
 * folder is listed flat under its mount prefix, and its files' sizes are summed. Each nonzero
 * contribution goes through a callback that is sent to the captured synchronization context, adds
 * to the model and refreshes the view, so updates arrive per item. The caller's cancel callback,
 * checked on that thread, cancels a shared token that ends the loop.
 */
using System;
using System.Threading.Tasks;

using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System.Threading;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    internal class MountItemPropertiesController
    {
        public MountItemPropertiesModel Model { get; private set; }

        public MountItemPropertiesController(ICloudItem[] items)
        {
            Model = new MountItemPropertiesModel(items);
        }

        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // Both totals start from zero on every call, so repeated calls recount from scratch
            // instead of adding to an earlier result.
            Model.CalcLength = 0;
            Model.StoredCalcLength = 0;

            var items = Model.Items;

            var context = SynchronizationContext.Current;

            var token = new CancellationTokenSource();

            // Runs on the worker and blocks in Send until the UI thread has applied the sizes. If
            // the caller reports cancellation or Model is null, the delegate cancels the token
            // instead, and the next ThrowIfCancellationRequested ends the loop.
            Action<long, long> callback = (size, sizeOnDisk) =>
                {
                    context.Send(_ =>
                        {
                            if (!token.IsCancellationRequested)
                            {
                                if (!cancelCallback() && Model != null)
                                {
                                    Model.CalcLength += size;
                                    Model.StoredCalcLength += sizeOnDisk;
                                    updateCallback();
                                }
                                else
                                {
                                    token.Cancel();
                                }
                            }
                        }, null);
                };

            try
            {
                await Task.Run(async () =>
                    {
                        foreach (var item in items)
                        {
                            // Every item must implement IMountItem, since this cast comes before
                            // the type checks. Items that are neither blob nor folder are skipped.
                            var mountItem = (IMountItem)item;

                            if (item is ICloudBlobItem)
                            {
                                callback(item.Size.GetValueOrDefault(), mountItem.MountInfo.StoredSize.GetValueOrDefault());

                                token.Token.ThrowIfCancellationRequested();
                            }
                            else if (item is ICloudFolderItem)
                            {
                                long size = 0;
                                long sizeOnDisk = 0;

                                // The token is passed so that a long listing can also stop on
                                // cancellation. Files only and a flattened hierarchy mean the
                                // whole subtree is summed in one pass.
                                var listing = await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, (ListBehavior.Files | ListBehavior.FlattenHierarchy), token.Token);

                                foreach (var subItem in listing)
                                {
                                    size += subItem.Size.GetValueOrDefault();
                                    sizeOnDisk += ((IMountItem)subItem).MountInfo.StoredSize.GetValueOrDefault();
                                }

                                // A folder with nothing to add makes no round trip to the UI
                                // thread; for example, an empty folder produces no update.
                                if (size > 0 || sizeOnDisk > 0)
                                {
                                    callback(size, sizeOnDisk);
                                    token.Token.ThrowIfCancellationRequested();
                                }
                            }
                        }
                    },
                    token.Token);
            }
            catch(Exception)
            {
            }
            finally
            {
                // Failures, including listing errors and cancellation, are swallowed by the catch
                // above, so the final refresh shows whatever partial totals were reached, unless
                // the run was cancelled.
                if (!token.IsCancellationRequested)
                {
                    updateCallback();
                }
                
                token.Dispose();
            }
        }
    }
}
