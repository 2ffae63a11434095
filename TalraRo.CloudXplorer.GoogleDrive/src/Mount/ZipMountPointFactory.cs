/*
 * Registers itself through a MEF export for the Google Drive account type as a factory that
 * recognizes drive files with a ".zip" extension and wraps each one in a ZipMountPoint.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using TalraRo.CloudXplorer.Common.Mount;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.GoogleDrive)]
    public class ZipMountPointFactory : IMountPointFactory
    {
        readonly string[] m_extensions = { ".zip" };

        public bool IsMountPoint(ICloudItem item)
        {
            // The extension is lower-cased before the check, so "Photos.ZIP" matches; folders and
            // other item types never match.
            return (item is FileItem && m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()));
        }

        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            // The cast throws for anything other than a FileItem, so IsMountPoint should be
            // checked first.
            return new ZipMountPoint(((FileItem)item).File);
        }
    }
}
