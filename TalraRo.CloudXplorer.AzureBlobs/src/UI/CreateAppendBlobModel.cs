/*
 * Holds the container or folder item under which a new append blob is created.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    class CreateAppendBlobModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateAppendBlobModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
