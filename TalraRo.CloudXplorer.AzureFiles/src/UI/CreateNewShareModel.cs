/*
 * Holds the account item in which the new share is created; the controller casts it to
 * AccountItem.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class CreateNewShareModel
    {
        public ICloudItem Parent
        {
            get;
            private set;
        }

        public CreateNewShareModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
