/*
 * Computes the total logical size and stored size of a selection of mounted items in the
 * background and feeds running totals back to the caller's thread. The totals live on the shared
 * MountItemPropertiesModel. CalcLength must be started on a thread with a SynchronizationContext
 * so that each partial result can be applied there. Blob items contribute their own sizes, and
 * folder items are listed in full. The work stops once the cancel callback reports true.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureFiles.Mount;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class MountItemPropertiesController
    {
        public MountItemPropertiesModel Model { get; private set; }

        public MountItemPropertiesController(ICloudItem[] items)
        {
            this.Model = new MountItemPropertiesModel(items);
        }

        /// <summary>
        /// Zeroing both totals first switches Length and StoredLength from the Calculating text to
        /// a running figure.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<Boolean> cancelCallback)
        {
            this.Model.CalcLength = 0;
            this.Model.StoredCalcLength = 0;

            ICloudItem[] items = this.Model.Items;
            // Captured on the calling thread. Send runs each update there and blocks the worker
            // until the update returns, so the totals are only changed on that thread.
            var context = SynchronizationContext.Current;
            var token = new CancellationTokenSource();
            var callback = new Action<Int64, Int64>(
                (Int64 size, Int64 sizeOnDisk) =>
                {
                    context.Send(
                        (_) =>
                        {
                            // Cancellation is decided here on the context thread. Once the cancel
                            // callback returns true or the model is gone, the token is cancelled,
                            // and the worker's next ThrowIfCancellationRequested ends the loop.
                            if (token.IsCancellationRequested)
                            {
                                return;
                            }
                            if (cancelCallback() || this.Model == null)
                            {
                                token.Cancel();
                                return;
                            }
                            // Example: two blobs of 100 and 50 bytes, stored as 40 and 20, give
                            // CalcLength 150 and StoredCalcLength 60 after two callbacks.
                            this.Model.CalcLength += size;
                            this.Model.StoredCalcLength += sizeOnDisk;
                            updateCallback();
                        },
                        null);
                });

            // Cancellation surfaces as OperationCanceledException and, like any other exception
            // from the loop, is swallowed by the empty catch. The finally block then decides
            // whether to do a last refresh.
            try
            {
                await Task.Run(
                    async () =>
                    {
                        foreach (ICloudItem item in items)
                        {
                            // Every item is treated as an IMountItem so that its MountInfo can be
                            // read.
                            var mountItem = (IMountItem)item;
                            if (item is ICloudBlobItem)
                            {
                                callback(item.Size.GetValueOrDefault(), mountItem.MountInfo.StoredSize.GetValueOrDefault());
                                token.Token.ThrowIfCancellationRequested();
                            }
                            else if (item is ICloudFolderItem)
                            {
                                Int64 size = 0;
                                Int64 sizeOnDisk = 0;
                                // A flattened file listing under the folder's prefix returns every
                                // file below it. The folder therefore sends one summed callback
                                // rather than one per file, and a folder whose sizes sum to zero
                                // sends none.
                                IEnumerable<ICloudItem> thisitems = await mountItem.GetMountPoint().ListAsync(prefix: mountItem.MountInfo.Prefix, behavior: ListBehavior.Files | ListBehavior.FlattenHierarchy, token: token.Token);
                                foreach (ICloudItem thisitem in thisitems)
                                {
                                    size += thisitem.Size.GetValueOrDefault();
                                    sizeOnDisk += ((IMountItem)thisitem).MountInfo.StoredSize.GetValueOrDefault();
                                }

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
            catch (Exception)
            {
            }
            finally
            {
                // A final refresh is skipped after cancellation, since the cancel callback or a
                // missing model asked the work to stop.
                if (!token.IsCancellationRequested)
                {
                    updateCallback();
                }

                token.Dispose();
            }
        }
    }
}
