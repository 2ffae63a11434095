using System.Linq;
using System.IO;
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Mount;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    /// <summary>
    /// A factory class for <see cref="IsoMountPoint"/>.
    /// </summary>
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class IsoMountPointFactory : IMountPointFactory
    {
        /// <summary>
        /// Compared against the lower-cased extension, so ".ISO" also matches.
        /// </summary>
        private readonly string[] m_extensions = new string[] { ".iso" };

        /// <summary>
        /// Checks to see if the specified <see cref="ICloudItem"/> is a mount point.
        /// </summary>
        /// <param name="item">An <see cref="ICloudItem"/>.</param>
        /// <returns>true if <paramref name="item"/> is a mount point; otherwise false.</returns>
        public bool IsMountPoint(ICloudItem item)
        {
            // Only FileItem instances qualify; CreateMountPoint casts to FileItem on that basis.
            if (item is FileItem)
            {
                if (m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Creates a <see cref="IMountPoint"/> from the specified <see cref="ICloudItem"/>.
        /// </summary>
        /// <param name="item">An <see cref="ICloudItem"/>.</param>
        /// <returns>The <see cref="ICloudItem"/> as a <see cref="IMountPoint"/>.</returns>
        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            // Callers are expected to check IsMountPoint first; any other item type fails the
            // cast.
            return new IsoMountPoint(((FileItem)item).File);
        }
    }
}
