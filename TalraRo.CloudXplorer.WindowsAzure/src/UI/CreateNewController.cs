/*
 * Creates a container or a directory under the model's parent item on a BackgroundWorker, then
 * announces the new item through the notification manager. An AccountItem parent gets a new
 * container named by DirectoryName, while a ContainerItem or DirectoryItem parent gets a
 * subdirectory. When the work completes, the callback receives the exception it threw, or null on
 * success.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using System.ComponentModel;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal class CreateNewController
    {
        public CreateNewModel Model { get; private set; }

        public CreateNewController(ICloudItem parent)
        {
            this.Model = new CreateNewModel(parent);
        }

        public void CreateNew(Action<Exception> callback)
        {
            var bg = new BackgroundWorker();
            bg.DoWork += (sender, e) =>
            {
                var parent = this.Model.Parent;
                var directoryName = this.Model.DirectoryName;

                if (parent is AccountItem)
                {
                    // Create a new container

                    var blobStorage = new BlobStorage(((AccountItem)parent).StorageAccount);
                    var container = blobStorage.CreateContainer(directoryName);

                    Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemAdded, new ContainerItem(container));
                }
                else
                {
                    // Create a new subdirectory

                    var directory = parent is ContainerItem ? 
                        ((ContainerItem)parent).Container.GetDirectoryReference(directoryName) :
                        ((DirectoryItem)parent).Directory.GetDirectoryReference(directoryName);

                    directory.Create();

                    Common.Infrastructure.NotificationManager.ChangeNotify(Common.Infrastructure.NotificationEvent.ItemAdded, new DirectoryItem(directory));

                }
            };

            bg.RunWorkerCompleted += (sender, e) =>
            {
                if (callback != null)
                    callback(e.Error);
            };


            bg.RunWorkerAsync();
        }

    }
}
