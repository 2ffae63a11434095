/*
 * Holds the container or folder item under which the new folder is created.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    class CreateNewFolderModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateNewFolderModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
