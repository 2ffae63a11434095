/*
 * Creates an empty append blob under a container or folder on a thread-pool task, then broadcasts
 * a FileAdded notification so that views can show the new blob.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Messaging;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    class CreateAppendBlobController
    {
        public CreateAppendBlobModel Model { get; private set; }

        public CreateAppendBlobController(ICloudItem parent)
        {
            this.Model = new CreateAppendBlobModel(parent);
        }

        public Task CreateAsync(string name)
        {
            return Task.Run(async () =>
            {
                ICloudItem parent = Model.Parent;

                // The parent must be a ContainerItem or a FolderItem; anything else fails the cast
                // and faults the returned task. The name is passed through without the checks the
                // folder controller applies.
                var blob = parent is ContainerItem ?
                    ((ContainerItem)parent).Container.GetBlobReference(name, Common.Infrastructure.BlobType.AppendBlob) :
                    ((FolderItem)parent).Folder.GetBlobReference(name, Common.Infrastructure.BlobType.AppendBlob);

                await blob.PutBlobAsync();

                // Sent only after PutBlobAsync succeeds. The item carries size -1 and
                // DateTime.MinValue times rather than values read back from storage.
                NotificationManager.ChangeNotify(
                    NotificationEvent.FileAdded,
                    new FileItem(
                        blob,
                        -1,
                        DateTime.MinValue,
                        DateTime.MinValue
                        )
                    );
            });
        }
    }
}
