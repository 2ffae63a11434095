/*
 * Holds the parent item under which a new folder is created.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class CreateNewFolderModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateNewFolderModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
