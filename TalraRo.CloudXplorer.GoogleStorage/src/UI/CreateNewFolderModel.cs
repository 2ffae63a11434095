/*
 * Holds the parent item, a bucket or folder per the controller, for a new folder.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.Common.Storage;

    class CreateNewFolderModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateNewFolderModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
