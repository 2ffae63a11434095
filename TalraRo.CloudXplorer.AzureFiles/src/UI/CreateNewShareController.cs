/*
 * Creates a file share in the storage account of the model's parent, on a thread-pool task. It
 * then raises an ItemCreated notification with the new share item.
 */
using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class CreateNewShareController
    {
        public CreateNewShareModel Model
        {
            get;
            private set;
        }

        public CreateNewShareController(ICloudItem parent)
        {
            Model = new CreateNewShareModel(parent);
        }

        public Task CreateAsync(string name, int? quota)
        {
            // The parent must be an AccountItem; any other item throws here, synchronously, before
            // the task starts.
            var parent = ((AccountItem)Model.Parent);

            return Task.Run(
                async () =>
                {
                    var storage = new FileStorage(parent.StorageAccount);
                    var share = await storage.CreateShareAsync(name, quota);

                    // Copies the requested quota onto the returned share's properties before the
                    // ShareItem is built from it.
                    share.Properties.Quota = quota;

                    NotificationManager.ChangeNotify(
                        NotificationEvent.ItemCreated,
                        new ShareItem(share));
                });
        }
    }
}
