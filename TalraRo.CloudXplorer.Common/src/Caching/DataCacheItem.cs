/*
 * Carries one cached block buffer with the size and modification time that DataCache compares on
 * read, plus the access time its purge checks.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Caching
{
    public class DataCacheItem
    {
        public DataCacheItem(ICloudItem item, long blockNum)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            Item = item;
            BlockNum = blockNum;
        }
            

        public long BlockNum { get; private set; }

        public ICloudItem Item { get; private set; }

        public long? Size { get; set; }

        public DateTime? LastModified { get; set; }

        public byte[] Buffer { get; set; }

        public DateTime LastAccessed { get; set; }
    }
}
