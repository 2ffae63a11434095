/*
 * Grows a page blob that holds a fixed VHD to a larger disk size. The blob is resized to the new
 * size plus one 512-byte footer page, and the page that held the old footer is zeroed. A fresh
 * fixed-disk footer is then written after the new data area, and listeners are notified that the
 * item changed. Blobs that are not page blobs are left untouched.
 */
using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Vhd;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ExpandVhdController
    {
        public ExpandVhdModel Model { get; private set; }

        public ExpandVhdController(ICloudItem item)
        {
            Model = new ExpandVhdModel(item);
        }

        public Task ExpandAsync(ICloudItem item, long newSize)
        {
            return Task.Run(async () =>
            {
                var blobItem = (BlobItem)item;

                var blob = blobItem.Blob as PageBlob;
                if (blob != null)
                {
                    // The length must be read before the resize, because the old footer's position
                    // is derived from it.
                    long size = blob.Properties.Length;
                    await blob.ResizeAsync(newSize + 512L);

                    // Page index is the byte offset divided by 512. An old length of 1,073,742,336
                    // (1 GiB plus 512) gives page 2,097,152, which is where the old footer sits.
                    await blob.ClearPageAsync((size - 512L) / 512L);

                    // The footer goes at page newSize / 512, right after the disk data and inside
                    // the extra 512 bytes added by the resize.
                    await blob.PutPageAsync(newSize / 512L, new VhdFooter(newSize, DiskType.Fixed).ToByteArray());

                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, item);
                }
            });
        }
    }
}
