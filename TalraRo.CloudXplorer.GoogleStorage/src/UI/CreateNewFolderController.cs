/*
 * Creates a folder inside a bucket or another folder on a pool thread and announces it as an
 * ItemCreated notification.
 */
using System;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

    internal class CreateNewFolderController
    {
        public CreateNewFolderModel Model { get; private set; }

        public CreateNewFolderController(ICloudItem parent)
        {
            this.Model = new CreateNewFolderModel(parent);
        }

        public Task CreateAsync(string name)
        {
            var parent = this.Model.Parent;

            return Task.Run(async () =>
            {
                // Any parent that is not a BucketItem is cast to FolderItem. Another type throws
                // inside the task and surfaces when the task is awaited.
                var folder = parent is BucketItem ?
                    ((BucketItem)parent).Bucket.GetFolderReference(name) :
                    ((FolderItem)parent).Folder.GetFolderReference(name);

                await folder.CreateAsync();

                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
            });
        }
    }
}
