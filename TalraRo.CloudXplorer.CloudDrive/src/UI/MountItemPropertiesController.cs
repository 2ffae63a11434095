// Sums the sizes of the selected items of a mounted archive (after the other plug-ins' controller).
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class MountItemPropertiesController
    {
        public MountItemPropertiesModel Model { get; private set; }

        public MountItemPropertiesController(Common.Storage.ICloudItem[] items)
        {
            this.Model = new MountItemPropertiesModel(items);
        }

        /// <summary>
        /// Sums logical and stored sizes of all items on a worker thread and reports each partial
        /// sum to the UI. Must be called on a thread with a SynchronizationContext, because
        /// progress is marshalled back through it.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // Setting both totals to zero before any work replaces the calculating text with a
            // running total from the first update.
            this.Model.CalcLength = 0;
            this.Model.StoredCalcLength = 0;

            var items = this.Model.Items;

            var context = SynchronizationContext.Current;

            var token = new CancellationTokenSource();

            Action<long, long> callback = (size, sizeOnDisk) =>
            {
                // Send blocks the worker until the UI thread has applied the sizes, so the totals
                // are only changed on the UI thread and in order.
                context.Send(_ =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        // A true result from cancelCallback, such as a closed form, cancels the
                        // whole run instead of updating controls.
                        var canceled = cancelCallback();

                        if (!canceled && this.Model != null)
                        {
                            this.Model.CalcLength += size;
                            this.Model.StoredCalcLength += sizeOnDisk;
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
                        var mountItem = (Common.Mount.IMountItem)item;

                        if (item is Common.Storage.ICloudBlobItem)
                        {
                            callback(item.Size.GetValueOrDefault(), mountItem.MountInfo.StoredSize.GetValueOrDefault());
                            // Checked after every report so a cancellation made inside the
                            // callback stops the loop at once.
                            token.Token.ThrowIfCancellationRequested();
                        }
                        else if (item is Common.Storage.ICloudFolderItem)
                        {
                            long size = 0, sizeOnDisk = 0;

                            // Folders are sized from their listed children rather than from the
                            // folder item itself.
                            var children = await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, Common.Storage.ListBehavior.Files | Common.Storage.ListBehavior.FlattenHierarchy, token.Token);

                            foreach (var childItem in children)
                            {
                                size += childItem.Size.GetValueOrDefault();
                                sizeOnDisk += ((Common.Mount.IMountItem)childItem).MountInfo.StoredSize.GetValueOrDefault();
                            }

                            // Empty folders skip the callback, so they cause no UI round trip.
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
                
            }
            finally
            {
                // A final update runs after normal completion or an error, but not after
                // cancellation, when the form may already be gone.
                if (!token.IsCancellationRequested)
                {
                    updateCallback();
                }
                token.Dispose();
            }
        }
    }
}
