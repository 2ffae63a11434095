using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure
{
	/// <summary>
	/// One version of a named file (the newest, when made from a listing of names); a reference
	/// made by name has no ID until it is looked up.
	/// </summary>
	[Serializable]
	public class B2File : IEquatable<B2File>
	{
		/// <summary>The file that keeps an otherwise empty folder.</summary>
		public const string PlaceholderName = ".bzEmpty";

		public B2File(B2Bucket bucket, B2Folder parent, FileProperties properties)
		{
			Bucket = bucket;
			Parent = parent;
			Properties = properties;
		}

		public B2Bucket Bucket { get; private set; }

		public B2Folder Parent { get; private set; }

		public FileProperties Properties { get; private set; }

		/// <summary>The full name inside the bucket.</summary>
		public string Path
		{
			get { return Properties.Name; }
		}

		public string Name
		{
			get { return Properties.Name.Split('/').Last(); }
		}

		public string Uri
		{
			get { return Bucket.Uri + "/" + string.Join("/", Path.Split('/').Select(System.Uri.EscapeDataString)); }
		}

		public bool IsPlaceholder
		{
			get { return Name == PlaceholderName; }
		}

		private BackBlazeStorage Storage
		{
			get { return new BackBlazeStorage(Bucket.Account); }
		}

		/// <summary>All versions of this name, newest first; all but the newest are archived.</summary>
		public async Task<List<B2File>> ListVersionsAsync()
		{
			return (await Storage.ListFilesAsync(Bucket, Path, true, CancellationToken.None)).Where(x => x.Path == Path).ToList();
		}

		private async Task<string> GetIdAsync()
		{
			if (Properties.Id == null)
			{
				var newest = (await ListVersionsAsync()).FirstOrDefault();
				if (newest == null)
				{
					throw new BackBlazeStorageException(string.Format("{0}: not found", Path)) { HttpErrorCode = 404 };
				}
				Properties.Id = newest.Properties.Id;
				Properties.Length = newest.Properties.Length;
				Properties.LastModified = newest.Properties.LastModified;
			}
			return Properties.Id;
		}

		/// <summary>Deletes this version.</summary>
		public async Task DeleteAsync()
		{
			await Storage.DeleteFileVersionAsync(Path, await GetIdAsync());
		}

		/// <summary>Deletes every version of this name.</summary>
		public async Task DeleteAllVersionsAsync()
		{
			foreach (var version in await ListVersionsAsync())
			{
				await Storage.DeleteFileVersionAsync(version.Path, version.Properties.Id);
			}
		}

		public async Task DownloadAsync(Stream stream, long offset, long length)
		{
			await Storage.DownloadAsync(await GetIdAsync(), stream, offset, length);
		}

		/// <summary>
		/// Reads a range of this version (a version ID always names the same bytes, so useEtag
		/// needs no further check).
		/// </summary>
		public void GetRange(Stream stream, long offset, long length, bool useEtag)
		{
			Task.Run(() => DownloadAsync(stream, offset, length)).GetAwaiter().GetResult();
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as B2File);
		}

		public bool Equals(B2File other)
		{
			return other != null && Bucket.Equals(other.Bucket) && string.Equals(Path, other.Path, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return Path.GetHashCode();
		}
	}

	/// <summary>
	/// A file version's ID, full name, size, upload time and whether a newer version exists.
	/// </summary>
	[Serializable]
	public class FileProperties
	{
		public string Id { get; set; }

		public string Name { get; set; }

		public long? Length { get; set; }

		public DateTime? LastModified { get; set; }

		public bool IsArchived { get; set; }
	}
}
