/*
 * Holds the parent cloud item a new folder belongs under; it is set once, in the constructor.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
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
