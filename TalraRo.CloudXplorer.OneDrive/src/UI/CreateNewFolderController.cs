using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using System.Diagnostics.CodeAnalysis;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "No unmanaged resources directly owned by this class")]
    internal class CreateNewFolderController
    {
        public CreateNewFolderModel Model { get; private set; }

        public CreateNewFolderController(ICloudItem parent)
        {
            Model = new CreateNewFolderModel(parent);
        }

        /// <summary>
        /// The parent is read on the calling thread, and the folder is created on the thread pool.
        /// An AccountItem parent creates at the drive root; any other parent must be a FolderItem
        /// or the cast throws.
        /// </summary>
        public Task CreateAsync(string name)
        {
            var parent = Model.Parent;
            return Task.Run(async () =>
            {
                var folder = parent is AccountItem
                    ? new OneDriveStorage(parent.StorageAccount).GetFolderReference(name)
                    : ((FolderItem)parent).Folder.GetFolderReference(name);

                // Listeners are notified only when creation returns a folder; a null result
                // completes without notice.
                if ((folder = await folder.CreateAsync(true)) != null)
                {
                    NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
                }
            });
        }
    }
}
