/*
 * This factory is exported through MEF for Azure Files accounts and decides which listed items can
 * be opened as zip mount points. IsMountPoint accepts file items whose name ends in ".zip", in any
 * letter case, and whose content encoding is not gzip. CreateMountPoint casts the item to FileItem
 * without checking, so it relies on IsMountPoint having accepted the item first, and wraps the
 * item's file in a ZipMountPoint.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.IO;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Mount;

namespace TalraRo.CloudXplorer.AzureFiles.Mount
{
    /// <summary>
    /// Represents a <see cref="IMountPointFactory"/> that mounts zip files as folders.
    /// </summary>
    [Export(typeof(IMountPointFactory)),
    ExportMetadata("AccountType", StorageAccountType.AzureFiles)]
    public class ZipMountPointFactory : IMountPointFactory
    {
        private readonly string[] m_extensions = new[] { ".zip" };

        #region IMountPointFactory

        public bool IsMountPoint(ICloudItem item)
        {
            if (item is FileItem
                && m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
            {
                Infrastructure.File file = ((FileItem) item).File;
                return !"gzip".Equals(file.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        public IMountPoint CreateMountPoint(ICloudItem item)
        {
            return new ZipMountPoint(((FileItem) item).File);
        }

        #endregion
    }
}
