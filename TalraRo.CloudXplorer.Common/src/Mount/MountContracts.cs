using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Mount
{
	/// <summary>An archive or disk image opened as a folder.</summary>
	public interface IMountPoint : ICloudItem
	{
		bool IsReadOnly { get; }

		bool CanExtract { get; }

		bool IsCacheable { get; }

		Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token);

		ICloudItem GetParent(ICloudItem item);

		Task DownloadAsync(IMountItem item, Stream stream);
	}

	/// <summary>A file or folder inside a mount point.</summary>
	public interface IMountItem : ICloudItem
	{
		MountInfo MountInfo { get; }

		IMountPoint MountPoint { get; }

		bool IsCacheable { get; }

		IMountPoint GetMountPoint();

		Task DownloadAsync(Stream stream);
	}

	/// <summary>Exported by each plug-in for the archive kinds it opens.</summary>
	public interface IMountPointFactory
	{
		bool IsMountPoint(ICloudItem item);

		IMountPoint CreateMountPoint(ICloudItem item);
	}

	/// <summary>The description of one entry of a mounted archive.</summary>
	[Serializable]
	public abstract class MountInfo
	{
		public abstract string Name { get; }

		public abstract string Path { get; }

		public abstract string Prefix { get; }

		public abstract string Type { get; }

		public abstract long? Size { get; }

		public abstract long? StoredSize { get; }

		public abstract DateTime? LastModifiedUtc { get; }
	}

	/// <summary>Asks every exported IMountPointFactory whether an item opens as a folder.</summary>
	public static class MountPointManager
	{
		public static bool IsMountPoint(ICloudItem item)
		{
			return GetFactory(item) != null;
		}

		/// <summary>Returns null when no factory takes the item.</summary>
		public static IMountPoint CreateMountPoint(ICloudItem item)
		{
			return GetFactory(item)?.CreateMountPoint(item);
		}

		private static IMountPointFactory GetFactory(ICloudItem item)
		{
			if (item == null || item is IMountPoint)
			{
				return null;
			}
			foreach (var factory in IoC.ResolveAll<IMountPointFactory>())
			{
				if (factory.IsMountPoint(item))
				{
					return factory;
				}
			}
			return null;
		}
	}
}
