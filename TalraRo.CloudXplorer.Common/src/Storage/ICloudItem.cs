using System;
using System.IO;

namespace TalraRo.CloudXplorer.Common.Storage
{
	public interface ICloudItem
	{
		IStorageAccount StorageAccount { get; }

		string Name { get; }

		string Type { get; }

		long? Size { get; }

		DateTime? LastModifiedUtc { get; }

		bool IsGhost { get; }

		bool IsLink { get; }

		ICloudItem GetParent();
	}

	public interface ICloudAccountItem : ICloudItem
	{
	}

	public interface ICloudContainerItem : ICloudItem
	{
	}

	public interface ICloudFolderItem : ICloudItem
	{
		string Prefix { get; }
	}

	public interface ICloudBlobItem : ICloudItem
	{
		bool IsPlaceholder { get; }

		string GetRelativePath(ICloudItem parent);
	}

	/// <summary>Reads a byte range of a remote object into a stream.</summary>
	public interface IGetRange
	{
		long Length { get; }

		void GetRange(Stream stream, long offset, long length, bool useEtag);
	}
}
