using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public class ZipMountPointFactory : IMountPointFactory
    {
        /// <summary>
        /// Compared against the lowercased extension, so ".CAB" also matches.
        /// </summary>
        private readonly string[] m_extensions = { ".zip" };

        public bool IsMountPoint(ICloudItem item)
        {
            BlobItem blobItem = item as BlobItem;

            if (blobItem != null && m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
            {
                Blob blob = blobItem.Blob;

                // Only block blobs are mounted, and gzip-encoded ones are excluded; a missing
                // content encoding does not count as gzip.
                return blob.Properties.BlobType == BlobType.BlockBlob && !String.Equals("gzip", blob.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            // The direct cast assumes the caller has already checked IsMountPoint; any other item
            // type throws InvalidCastException.
            BlobItem blobItem = (BlobItem)item;

            return new ZipMountPoint(blobItem.Blob);
        }
    }
}
