/*
 * Holds the parent cloud item given at construction; the private setter keeps it fixed.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class CreateNewContainerModel
    {
        public ICloudItem Parent { get; private set; }

        public CreateNewContainerModel(ICloudItem parent)
        {
            this.Parent = parent;
        }
    }
}
