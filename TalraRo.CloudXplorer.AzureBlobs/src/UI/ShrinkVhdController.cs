/*
 * Shrinks a page blob that holds a fixed VHD. A snapshot of the blob is taken first. The blob is
 * then cut to the new size plus 512 bytes, and a new fixed-disk footer is written in that final
 * page. Listeners are notified afterwards, and non-page blobs are ignored.
 */
using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Vhd;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ShrinkVhdController
    {
        public ShrinkVhdModel Model { get; private set; }

        public ShrinkVhdController(ICloudItem item)
        {
            Model = new ShrinkVhdModel(item);
        }

        public Task ShrinkAsync(ICloudItem item, long newSize)
        {
            return Task.Run(async () =>
            {
                var blobItem = (BlobItem) item;

                var blob = blobItem.Blob as PageBlob;
                if (blob != null)
                {
                    // The snapshot keeps the full blob, including the data beyond the new end,
                    // before the resize throws it away.
                    await blob.CreateSnapshotAsync();

                    // The old footer lies past the new end and goes away with the cut, so unlike
                    // expanding, there is no page to clear.
                    await blob.ResizeAsync(newSize + 512L);

                    await blob.PutPageAsync(newSize / 512L, new VhdFooter(newSize, DiskType.Fixed).ToByteArray());

                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, item);
                }
            });
        }
    }
}
