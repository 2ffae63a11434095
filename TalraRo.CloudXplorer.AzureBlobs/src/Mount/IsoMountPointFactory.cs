/*
 * Registers with MEF as the mount point factory for Azure blob accounts that open ISO images. It
 * accepts a blob by its extension and blob properties, then wraps it in an IsoMountPoint.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using System;
using System.IO;
using System.Linq;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public class IsoMountPointFactory : IMountPointFactory
    {
        private readonly string[] m_extensions = new[] { ".iso" };

        public bool IsMountPoint(ICloudItem item)
        {
            if (item is BlobItem)
            {
                // The extension is lowercased, so ".ISO" also matches.
                if ((m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant())))
                {
                    Blob blob = ((BlobItem)item).Blob;
                    // Only block blobs whose content encoding is not gzip qualify, compared
                    // without regard to case.
                    return (blob.Properties.BlobType == BlobType.BlockBlob) && (!"gzip".Equals(blob.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase));
                }
            }

            return false;
        }

        /// <summary>
        /// Casts without checking, so callers should pass only items for which IsMountPoint
        /// returned true.
        /// </summary>
        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            return new IsoMountPoint(((BlobItem)item).Blob);
        }
    }
}
