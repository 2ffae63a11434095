/*
 * Creates a folder under an account root or under an existing folder on a worker thread, then
 * announces the new folder through the notification manager.
 */
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class CreateNewFolderController
    {
        public CreateNewFolderModel Model { get; private set; }

        public CreateNewFolderController(ICloudItem parent)
        {
            Model = new CreateNewFolderModel(parent);
        }

        public Task CreateAsync(string name)
        {
            var parent = this.Model.Parent;

            // Task.Run unwraps the async lambda, so the returned task completes only after
            // creation and notification, and it carries any exception to the awaiting caller.
            return Task.Run(async () =>
            {
                Folder newFolder;
                if (parent is AccountItem)
                {
                    var dataLake = new DataLakeStorage(parent.StorageAccount);

                    newFolder = dataLake.GetFolderReference(name);
                }
                else
                {
                    // Any parent that is not an AccountItem must be a FolderItem; otherwise this
                    // cast throws inside the task.
                    var item = (FolderItem)parent;

                    newFolder = item.Folder.GetFolderReference(name);
                }

                await newFolder.CreateAsync();
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(newFolder));
            });
        }
    }
}
