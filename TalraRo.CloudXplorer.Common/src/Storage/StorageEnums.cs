using System;

namespace TalraRo.CloudXplorer.Common.Storage
{
	/// <summary>
	/// The provider of an account. The names are written to accounts.xml, settings.xml, auth.xml and
	/// favorites.xml and are the image keys of the account icons; the numbers are serialized, so
	/// neither may change.
	/// </summary>
	public enum StorageAccountType
	{
		Unknown = 0,
		AzureBlobs = 1,
		AzureDevStorage = 2,
		AzureFiles = 3,
		AzureDataLake = 4,
		AmazonS3 = 5,
		BackBlaze = 6,
		CloudDrive = 7,
		GoogleDrive = 8,
		GoogleStorage = 9,
		OneDrive = 10,
		Favorites = 11,
		Dropbox = 12,
	}

	/// <summary>
	/// What a listing returns. With neither Folders nor Files, a storage manager returns everything
	/// and a mount point nothing.
	/// </summary>
	[Flags]
	public enum ListBehavior
	{
		None = 0,
		Folders = 0x1,
		Files = 0x2,
		/// <summary>With Folders alone, also keeps the files that can be mounted as folders.</summary>
		MountPoints = 0x4,
		FlattenHierarchy = 0x8,
		SkipPlaceholders = 0x10,
		IncludeVersions = 0x20,
		/// <summary>Discovery expands the given containers into their contents.</summary>
		ExpandContainers = 0x40,
		IncludePermissions = 0x80,
	}

	[Flags]
	public enum UploadBehavior
	{
		None = 0,
		Compress = 0x1,
		ForceOverwrite = 0x2,
		/// <summary>The call does not wait for the transfer (asynchronous shell drop).</summary>
		Asynchronous = 0x4,
		/// <summary>The local sources are deleted once uploaded.</summary>
		Move = 0x8,
		PageBlob = 0x10,
	}

	[Flags]
	public enum DownloadBehavior
	{
		None = 0,
		Overwrite = 0x1,
		/// <summary>A failed item leaves an empty local file, without a prompt.</summary>
		IgnoreErrors = 0x2,
		IncludeVersions = 0x4,
		SetTimestamp = 0x8,
		/// <summary>Appends to an existing local file; tested with ==, so it is never combined.</summary>
		ResumeUnfinished = 0x10,
	}
}
