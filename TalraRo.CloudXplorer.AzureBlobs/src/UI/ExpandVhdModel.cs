using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ExpandVhdModel
    {
        public ICloudItem Item { get; private set; }

        public string Name { get; private set; }

        public string Size { get; private set; }

        /// <summary>
        /// The current data size (without the 512-byte footer) in GB, rounded up.
        /// </summary>
        public long NewSize { get; set; }

        public ExpandVhdModel(ICloudItem item)
        {
            Item = item;
            Name = item.Name;

            long dataSize = item.Size.Value - 512L;
            Size = string.Format("{0:N0} {1}", dataSize / (1024 * 1024), Resources.MB);
            NewSize = (dataSize + (1024L * 1024L * 1024L) - 1) / (1024L * 1024L * 1024L);
        }
    }
}
