/*
 * Captures the chosen item and builds its display name, a human-readable size, and a starting
 * value for the new size. The size is divided by 1024 repeatedly until it drops below 1024 or
 * reaches GB. The result is truncated, not rounded.
 */
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class ShrinkVhdModel
    {
        public ICloudItem Item { get; private set; }

        public string Name { get; private set; }

        public string Size { get; private set; }

        public long NewSize { get; set; }

        public ShrinkVhdModel(ICloudItem item)
        {
            Item = item;
            Name = item.Name;

            string sizeText;
            long size = item.Size.Value;

            // For example, 10,737,418,752 bytes becomes 10,485,760 KB, then 10,240 MB, then 10 GB.
            // That gives the text "10 GB" and a NewSize of 10.
            size = size / 1024;
            if (size < 1024)
            {
                sizeText = Resources.KB;
            }
            else
            {
                size = size / 1024;
                if (size < 1024)
                {
                    sizeText = Resources.MB;
                }
                else
                {
                    size = size / 1024;
                    sizeText = Resources.GB;
                }
            }

            Size = string.Format("{0} {1}", size, sizeText);
            NewSize = size;
        }

    }
}
