/*
 * Exported through MEF for the CloudDrive account type, this factory treats file items with a .zip
 * extension as mount points and wraps each such file in a ZipMountPoint. CreateMountPoint casts to
 * FileItem, so it expects an item that IsMountPoint accepted.
 */
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.IO;

namespace TalraRo.CloudXplorer.CloudDrive.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.CloudDrive)]
    public class ZipMountPointFactory : IMountPointFactory
    {
        private readonly string[] m_extensions = { ".zip" };

        public bool IsMountPoint(ICloudItem item)
        {
            // For "Backup.ZIP", Path.GetExtension gives ".ZIP", which is lowered to ".zip", so
            // case does not matter; items that are not FileItem never match.
            if (item is FileItem &&
                m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
            {
                return true;
            }

            return false;
        }

        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            var fileItem = (FileItem)item;
            return new ZipMountPoint(fileItem.File);
        }
    }
}
