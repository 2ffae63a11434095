/*
 * Creates a folder with the given name under the share or folder held in the model, on a
 * thread-pool task. It then raises an ItemCreated notification that carries the new folder item.
 */
using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class CreateNewFolderController
    {
        public CreateNewFolderModel Model
        {
            get;
            private set;
        }

        public CreateNewFolderController(ICloudItem parent)
        {
            Model = new CreateNewFolderModel(parent);
        }

        public Task CreateAsync(string name)
        {
            var parent = Model.Parent;

            return Task.Run(
                async () =>
                {
                    // The parent must be a ShareItem or a FolderItem. Any other item makes the
                    // cast throw inside the task, and the awaiting caller receives that exception.
                    var folder = (parent is ShareItem) ?
                        ((ShareItem)parent).Share.GetFolderReference(name) :
                        ((FolderItem)parent).Folder.GetFolderReference(name);

                    await folder.CreateAsync(false);

                    NotificationManager.ChangeNotify(
                        NotificationEvent.ItemCreated,
                        new FolderItem(folder));
                });
        }
    }
}
