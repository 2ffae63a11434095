using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal class CreateNewFolderController
    {
        public CreateNewFolderModel Model { get; private set; }

        public CreateNewFolderController(ICloudItem parent)
        {
            Model = new CreateNewFolderModel(parent);
        }

        /// <summary>
        /// B2 has no folders: the new one is kept by an empty placeholder file under its prefix.
        /// An existing folder of that name throws InvalidOperationException.
        /// </summary>
        public Task CreateAsync(string name)
        {
            var parent = Model.Parent;
            return Task.Run(async () =>
            {
                var folder = parent is BucketItem
                    ? ((BucketItem)parent).Bucket.GetFolderReference(name)
                    : ((FolderItem)parent).Folder.GetFolderReference(name);
                var storage = new BackBlazeStorage(folder.Bucket.Account);
                if ((await storage.ListFilesAsync(folder.Bucket, folder.Prefix, false, CancellationToken.None)).Any())
                {
                    throw new InvalidOperationException(folder.Prefix);
                }
                using (var empty = new MemoryStream())
                {
                    await storage.UploadAsync(folder.Bucket, folder.Prefix + B2File.PlaceholderName, empty, null);
                }
                NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(folder));
            });
        }
    }
}
