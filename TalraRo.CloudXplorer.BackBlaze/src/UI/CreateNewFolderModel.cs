using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    /// <summary>
    /// Parent is the bucket or folder the new folder is created in.
    /// </summary>
    internal class CreateNewFolderModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateNewFolderModel(ICloudItem parent)
        {
            Parent = parent;
        }
    }
}
