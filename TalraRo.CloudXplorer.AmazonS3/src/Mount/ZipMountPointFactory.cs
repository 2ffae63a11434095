/*
 * Exported through MEF for S3 accounts so that .zip objects can be opened as archives.
 * IsMountPoint accepts object items whose extension is ".zip" in any case, unless the object is
 * gzip content-encoded, and CreateMountPoint wraps the item's object in a ZipMountPoint.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System.IO;

namespace TalraRo.CloudXplorer.AmazonS3.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AmazonS3)]
    public class ZipMountPointFactory : IMountPointFactory
    {
        private readonly string[] m_extensions = new[] { ".zip" };
        public bool IsMountPoint(ICloudItem item)
        {
            if (item is ObjectItem)
            {
                var ext = Path.GetExtension(item.Name).ToLowerInvariant();
                if (m_extensions.Contains(ext))
                {
                    var obj = ((ObjectItem)item).Object;
                    // The encoding match ignores case; a null ContentEncoding does not equal
                    // "gzip", so such objects are accepted.
                    return !"gzip".Equals(obj.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase);
                }
            }
            return false;
        }

        /// <summary>
        /// The item must be an ObjectItem, normally one accepted by IsMountPoint; any other type
        /// makes the cast throw.
        /// </summary>
        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            return new ZipMountPoint(((ObjectItem)item).Object);
        }
    }
}
