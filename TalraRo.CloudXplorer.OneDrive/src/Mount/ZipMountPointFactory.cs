/*
 * Lets OneDrive file items with a .zip extension be opened as mount points; the export metadata
 * ties this factory to the OneDrive account type. CreateMountPoint casts the item to FileItem
 * without checking, so it expects an item that passed IsMountPoint.
 */
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

namespace TalraRo.CloudXplorer.OneDrive.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.OneDrive)]
    public class ZipMountPointFactory : IMountPointFactory
    {
        public bool IsMountPoint(ICloudItem item)
        {
            // The extension is lowercased before matching, so "Archive.ZIP" matches ".zip".
            if (item is FileItem
                && m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
            {
                return true;
            }

            return false;
        }

        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            return new ZipMountPoint(((FileItem)item).File);
        }

        private readonly string[] m_extensions = new string[] { ".zip" };
    }
}
