/*
 * Exported through MEF for Azure Data Lake accounts, it recognizes file items with a .vhd
 * extension and wraps their file in a VhdMountPoint.
 */
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Mount
{
    [Export(typeof(IMountPointFactory))]
    [ExportMetadata("AccountType", StorageAccountType.AzureDataLake)]
    public class VhdMountPointFactory : IMountPointFactory
    {
        public VhdMountPointFactory()
        {
        }

        private readonly string[] m_extensions = new[] { ".vhd" };

        public bool IsMountPoint(ICloudItem item)
        {
            // Lowercasing first makes "DISK.VHD" match; non-file items never match.
            if (item is FileItem && m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
            { return true; }
            return false;
        }

        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            // Call only after IsMountPoint returns true, because any non-FileItem throws
            // InvalidCastException here.
            return new VhdMountPoint(((FileItem)item).File);
        }
    }
}
