/*
 * Creates a bucket under an account item on a pool thread and announces it as an ItemCreated
 * notification.
 */
using System;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

    internal class CreateNewBucketController
    {
        public CreateNewBucketModel Model { get; private set; }

        public CreateNewBucketController(ICloudItem parent)
        {
            this.Model = new CreateNewBucketModel(parent);
        }

        public Task CreateAsync(string name, GsRegion region, GsStorageClass storageClass)
        {
            // The cast happens before Task.Run, so a parent that is not an AccountItem throws
            // synchronously instead of faulting the task.
            var subscriptionItem = (AccountItem)this.Model.Parent;

            return Task.Run(async () =>
            {              
                var storage = new GsStorage(subscriptionItem.StorageAccount);

                var bucket = await storage.CreateBucketAsync(name, region, storageClass);

                // Runs only after creation succeeds. A failure faults the returned task, and no
                // notification is sent.
                NotificationManager.ChangeNotify(
                    NotificationEvent.ItemCreated,
                    new BucketItem(bucket));
            });
        }
    }
}
