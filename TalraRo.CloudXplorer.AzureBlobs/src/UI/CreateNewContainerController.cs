/*
 * Creates a blob container under the account held as the model's parent, off the calling thread,
 * then broadcasts an item-created notification carrying the new container.
 */
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class CreateNewContainerController
    {
        public CreateNewContainerModel Model { get; private set; }

        public CreateNewContainerController(ICloudItem parent)
        {
            Model = new CreateNewContainerModel(parent);
        }

        public Task CreateAsync(string name)
        {
            // The cast runs before Task.Run, so a parent that isn't an AccountItem throws here,
            // synchronously, rather than inside the returned task.
            AccountItem accountItem = (AccountItem)Model.Parent;

            return Task.Run(async () =>
            {
                BlobStorage storage = new BlobStorage(accountItem.StorageAccount);
                Container container = await storage.CreateContainerAsync(name);

                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ContainerItem(container));
            });
        }
    }
}
