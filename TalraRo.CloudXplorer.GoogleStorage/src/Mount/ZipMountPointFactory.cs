/*
 * Lets Google Storage objects named *.zip be opened as mountable archives. IsMountPoint accepts
 * only .zip objects not stored with gzip content encoding, and CreateMountPoint wraps the object
 * in a ZipMountPoint, assuming that check already passed.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;

using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.Mount
{
	[Export(typeof(IMountPointFactory)), ExportMetadata("AccountType", StorageAccountType.GoogleStorage)]
	public class ZipMountPointFactory : IMountPointFactory
	{
		private readonly string[] m_extensions = new[] { ".zip" };

		public bool IsMountPoint(ICloudItem item)
		{
			// The extension is lower-cased first, so "Backup.ZIP" also qualifies.
			if (item is ObjectItem && m_extensions.Contains(Path.GetExtension(item.Name).ToLowerInvariant()))
			{
				var cloudObject = ((ObjectItem)item).Object;
				return !"gzip".Equals(cloudObject.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase);
			}
			
			return false;
		}

		public IMountPoint CreateMountPoint(ICloudItem item)
		{
			return new ZipMountPoint(((ObjectItem)item).Object);
		}
	}
}
