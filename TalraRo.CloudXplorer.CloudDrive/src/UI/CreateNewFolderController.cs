/*
 * Creates a named subfolder under the model's parent item on a thread-pool task, then announces
 * the new folder through NotificationManager.
 */
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class CreateNewFolderController
    {
        public CreateNewFolderModel Model { get; private set; }

        public CreateNewFolderController(ICloudItem parent)
        {
            this.Model = new CreateNewFolderModel(parent);
        }

        public Task CreateAsync(string name)
        {
            var currentFolder = this.Model.Parent;

            return Task.Run(async () =>
            {
                // An account item puts the folder at the top of its storage. Any other parent must
                // be a FolderItem, otherwise the cast throws.
                var folder = ((currentFolder is AccountItem)
                    ? new CloudDriveStorage(currentFolder.StorageAccount).GetFolderReference(name)
                    : ((FolderItem)currentFolder).Folder.GetFolderReference(name));

                folder = await folder.CreateAsync(true);

                // No notification is sent when CreateAsync returns null.
                if (folder != null)
                {
                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
                }
            });
        }
    }
}
