/*
 * Holds the share or folder item under which the new folder is created; it is fixed at
 * construction.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class CreateNewFolderModel
    {
        public ICloudItem Parent
        {
            get;
            private set;
        }

        public CreateNewFolderModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
