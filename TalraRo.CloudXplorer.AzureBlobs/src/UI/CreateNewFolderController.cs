/*
 * Creates a folder under a container or folder item on a thread-pool task. It rejects malformed
 * names first, then broadcasts ItemCreated with the new folder.
 */
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    class CreateNewFolderController
    {
        public CreateNewFolderModel Model { get; private set; }

        public CreateNewFolderController(ICloudItem parent)
        {
            this.Model = new CreateNewFolderModel(parent);
        }

        public Task CreateAsync(string name)
        {
            // Read before Task.Run, so the task uses the parent the model held at the time of the
            // call.
            ICloudItem parent = Model.Parent;

            // The name is split on both slash kinds. "a/b" passes, while "a//b", "/a" and "a\"
            // each yield an empty part and throw ArgumentException, which faults the returned
            // task.
            return Task.Run(async () =>
            {
                // An empty name, or one with an empty part between slashes, makes no folder; the
                // storage client would reject it with its own raw message.
                if (name.Split('/', '\\').Any(x => x.Length == 0))
                {
                    throw new ArgumentException(Error.InvalidFolderName);
                }

                // A parent that is not a ContainerItem is cast to FolderItem; any other type
                // throws there.
                Folder folder = parent is ContainerItem ?
                    ((ContainerItem)parent).Container.GetFolderReference(name) :
                    ((FolderItem)parent).Folder.GetFolderReference(name);

                await folder.CreateAsync();

                NotificationManager.ChangeNotify(
                    NotificationEvent.ItemCreated,
                    new FolderItem(folder)
                    );
            });
        }
    }
}
