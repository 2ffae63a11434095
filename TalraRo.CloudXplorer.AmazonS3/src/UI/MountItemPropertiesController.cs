/*
 * Builds the model for the selected items and works out their total size and stored size.
 * CalcLength scans the items on a thread-pool task. Each result is pushed back with
 * SynchronizationContext.Send to the context current when CalcLength was called, added to the
 * model there, and reported through updateCallback. cancelCallback is polled on each result and
 * stops the scan when it returns true.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    class MountItemPropertiesController
    {
        public MountItemPropertiesModel Model { get; private set; }

        public MountItemPropertiesController(ICloudItem[] items)
        {
            Model = new MountItemPropertiesModel(items);
        }

        /// <summary>
        /// Must be called on a thread that has a SynchronizationContext, since results are
        /// marshalled back through it.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // Both totals restart at zero so each call builds a fresh sum.
            Model.CalcLength = 0;
            Model.StoredCalcLength = 0;

            var items = Model.Items;
            var context = SynchronizationContext.Current;
            var token = new CancellationTokenSource();
            // Send blocks the worker until the totals are applied on the captured context. When
            // cancelCallback returns true, the token is cancelled, and the worker's next
            // ThrowIfCancellationRequested ends the scan.
            Action<long, long> callback = (size, sizeOnDisk) => context.Send(_ =>
            {
                if (!token.IsCancellationRequested)
                {
                    if (!cancelCallback() && Model != null)
                    {
                        if (Model.CalcLength == null) Model.CalcLength = 0;
                        Model.CalcLength += size;
                        if (Model.StoredCalcLength == null) Model.StoredCalcLength = 0;
                        Model.StoredCalcLength += sizeOnDisk;
                        updateCallback();
                    }
                    else
                    {
                        token.Cancel();
                    }
                }
            }, null);

            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in items)
                    {
                        var mountItem = (Common.Mount.IMountItem)item;

                        // A blob contributes its own size and its mount's stored size, with
                        // missing values counted as 0.
                        if (item is ICloudBlobItem)
                        {
                            callback(item.Size.GetValueOrDefault(), mountItem.MountInfo.StoredSize.GetValueOrDefault());
                            token.Token.ThrowIfCancellationRequested();
                        }
                        else if (item is ICloudFolderItem)
                        {
                            long size = 0, sizeOnDisk = 0;
                            // A folder's files are listed recursively under its prefix and summed
                            // into one callback. For example, files of 10 and 20 bytes stored as 4
                            // and 6 give callback(30, 10); a folder with no sizes sends nothing.
                            var childItems = await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token.Token);
                            foreach (var childItem in childItems)
                            {
                                size += childItem.Size.GetValueOrDefault();
                                sizeOnDisk += ((Common.Mount.IMountItem)childItem).MountInfo.StoredSize.GetValueOrDefault();
                            }
                            if (size > 0 || sizeOnDisk > 0)
                            {
                                callback(size, sizeOnDisk);
                                token.Token.ThrowIfCancellationRequested();
                            }
                        }
                    }
                }, token.Token);
            }
            catch (Exception)
            {
                // Discard
            }
            finally
            {
                // Cancellation and any other exception end the scan with the totals gathered so
                // far. A final refresh runs only when not cancelled, so nothing is drawn after the
                // caller has reported itself gone.
                if (!token.IsCancellationRequested)
                {
                    updateCallback();
                }
                token.Dispose();
            }
        }
    }
}
