/*
 * Creates a page blob of a requested byte size under a container or folder item on a thread-pool
 * task, then raises an ItemCreated notification for it.
 */
#region

using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

#endregion

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{

    internal class CreatePageBlobController
    {
        public CreatePageBlobModel Model { get; private set; }

        public CreatePageBlobController(ICloudItem parent)
        {
            this.Model = new CreatePageBlobModel(parent);
        }

        public Task CreateAsync(string name, long size)
        {
            var storageItem = Model.Parent;
            return Task.Run(async () =>
            {
                // A parent that is not a ContainerItem is treated as a FolderItem.
                var blob = storageItem is ContainerItem ?
                    ((ContainerItem)storageItem).Container.GetPageBlobReference(name) :
                    ((FolderItem)storageItem).Folder.GetPageBlobReference(name);

                // The blob is created 512 bytes larger than asked: a request of 1048576 bytes
                // creates 1049088.
                await ((PageBlob)blob).CreateAsync(size + 512L, true);

                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(blob));
            });
        }
    }
}
