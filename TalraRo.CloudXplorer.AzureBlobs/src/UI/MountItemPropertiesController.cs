/*
 * Sums the logical and stored sizes of a selection of mounted cloud items without blocking the UI
 * thread. CalcLength scans the items on a thread-pool task and sends each partial total back
 * through the caller's synchronization context. On that thread the shared Model totals grow and
 * the caller's update callback runs. The caller's cancel callback is polled on every report, and a
 * true result cancels the token that stops the scan.
 */
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class MountItemPropertiesController
    {
        public MountItemPropertiesModel Model { get; private set; }

        public MountItemPropertiesController(ICloudItem[] items)
        {
            Model = new MountItemPropertiesModel(items);
        }

        /// <summary>
        /// Must be awaited from a thread that has a SynchronizationContext, because partial totals
        /// are marshalled back through it. updateCallback then runs on that thread after each
        /// accepted report and once more at the end unless cancelled.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            Model.CalcLength = 0;
            Model.StoredCalcLength = 0;

            ICloudItem[] items = Model.Items;

            SynchronizationContext context = SynchronizationContext.Current;

            var token = new CancellationTokenSource();

            // Send blocks the worker until the UI thread has handled the report, so Model is only
            // changed on that thread and the worker sees a cancel right after the call returns.
            Action<long, long> callback =
                (size, sizeOnDisk) =>
                    context.Send(_ =>
                                 {
                                     if (token.IsCancellationRequested)
                                         return;

                                     if (cancelCallback() || Model == null)
                                         token.Cancel();
                                     else
                                     {
                                         Model.CalcLength += size;
                                         Model.StoredCalcLength += sizeOnDisk;

                                         updateCallback();
                                     }
                                 }, null);

            try
            {
                await Task.Run(async () =>
                               {
                                   foreach (var item in items)
                                   {
                                       IMountItem mountItem = (IMountItem)item;

                                       ICloudBlobItem fi = item as ICloudBlobItem;
                                       if (fi != null)
                                       {
                                           // Null sizes count as zero, so a blob with Size 200 and
                                           // no stored size adds (200, 0).
                                           callback(item.Size ?? 0, mountItem.MountInfo.StoredSize ?? 0);

                                           // Throwing here ends the whole loop as soon as a report
                                           // has been refused.
                                           token.Token.ThrowIfCancellationRequested();

                                           continue;
                                       }

                                       ICloudFolderItem di = item as ICloudFolderItem;
                                       if (di != null)
                                       {
                                           long size = 0;
                                           long sizeOnDisk = 0;

                                           // Files plus FlattenHierarchy lists every file below
                                           // the folder prefix at any depth; passing the token
                                           // lets a cancel also stop the listing.
                                           var items2 =
                                               await
                                               mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token.Token);

                                           foreach (var item2 in items2)
                                           {
                                               size += item2.Size ?? 0;
                                               sizeOnDisk += ((IMountItem)item2).MountInfo.StoredSize ?? 0;
                                           }

                                           // For example, files of 100 and 50 bytes with stored
                                           // sizes null and 30 give one report of (150, 30); an
                                           // empty folder reports nothing.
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
                // Cancellation and any other failure end the scan quietly, and the totals gathered
                // so far stay in Model.
                return;
            }
            finally
            {
                // This runs even after the catch returns, so the caller still gets a final refresh
                // after an error, but not after a cancel.
                if (!token.IsCancellationRequested)
                    updateCallback();

                token.Dispose();
            }
        }
    }
}
