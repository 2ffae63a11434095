/*
 * Keeps the container or folder item a new page blob will be created under; the controller reads
 * it when creating.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class CreatePageBlobModel
    {
        /// <summary>
        /// Gets the parent.
        /// </summary>
        /// <value>The parent.</value>
        public ICloudItem Parent { get; private set; }
        
        public CreatePageBlobModel(ICloudItem parent)
        {
            Parent = parent;
        }
    }
}
