/*
 * Creates an empty append blob under a container or folder item on a thread-pool task, then raises
 * an ItemCreated notification carrying the new blob.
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
    internal class CreateAppendBlobController
    {
        public CreateAppendBlobModel Model { get; private set; }

        public CreateAppendBlobController(ICloudItem parent)
        {
            Model = new CreateAppendBlobModel(parent);
        }

        public Task CreateAsync(string name)
        {
            var storageItem = Model.Parent;
            return Task.Run(async () =>
            {
                // Any parent that is not a ContainerItem is cast to FolderItem, so a parent of
                // another type makes the returned task fail.
                var blob = storageItem is ContainerItem ?
                    ((ContainerItem)storageItem).Container.GetAppendBlobReference(name) :
                    ((FolderItem)storageItem).Folder.GetAppendBlobReference(name);

                await blob.PutAsync(null, 0, true, null);

                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new BlobItem(blob));
            });
        }
    }
}
