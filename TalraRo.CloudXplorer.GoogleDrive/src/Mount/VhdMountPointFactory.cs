/*
 * Exported through MEF as the mount point factory for Google Drive accounts, it recognizes VHD
 * files by name and wraps them in a VhdMountPoint.
 */
using System.ComponentModel.Composition;
using System.Linq;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using File = TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File;
using System.IO;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class VhdMountPointFactory : IMountPointFactory
    {
        private readonly string[] m_extensions = new[] { ".vhd" };

        public bool IsMountPoint(ICloudItem item)
        {
            // The extension check ignores case, so "Disk.VHD" matches while folders and other item
            // types never do.
            if(item is FileItem && m_extensions.Contains(
                Path.GetExtension(item.Name).ToLowerInvariant()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The item must be a FileItem, as checked by IsMountPoint; any other type makes the cast
        /// throw.
        /// </summary>
        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            return new VhdMountPoint(((FileItem)item).File);
        }
    }
}
