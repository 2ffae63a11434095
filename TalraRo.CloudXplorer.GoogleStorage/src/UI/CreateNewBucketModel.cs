/*
 * Holds the parent item for a new bucket; the controller casts it to AccountItem.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.Common.Storage;

    class CreateNewBucketModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateNewBucketModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
