/*
 * Wraps a B2File so the explorer can treat it as a cloud blob item. Name, size, timestamp,
 * placeholder flag and range reads all pass straight through to the wrapped file, and equality and
 * hashing depend only on that file. GetParent and GetRelativePath let callers move up to the
 * enclosing folder or bucket, or express the file's path relative to one. Serialization stores the
 * wrapped file under the single key "Object", and the protected constructor reads it back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

using TalraRo.CloudXplorer.Common.Storage;

using B2File = TalraRo.CloudXplorer.BackBlaze.Infrastructure.B2File;

namespace TalraRo.CloudXplorer.BackBlaze
{
	/// <summary>
	/// Represents a storage blob.
	/// </summary>
	[Serializable]
	public class FileItem : StorageItemBase, IGetRange, ICloudBlobItem, ICloudItem, IEquatable<FileItem>, ISerializable
	{
		/// <summary>
		/// The only state the item owns; every other member reads from it.
		/// </summary>
		public B2File File { get; private set; }

		public FileItem(B2File file)
		{
			if (file == null) { throw new ArgumentNullException("file"); }

			File = file;
		}

		protected FileItem(SerializationInfo info, StreamingContext context)
		{
			File = (B2File)info.GetValue("Object", typeof(B2File));
		}

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Object", File);
		}

		#endregion

		public IStorageAccount StorageAccount
		{
			get { return File.Bucket.Account; }
		}

		public long? Size
		{
			get { return File.Properties.Length; }
		}

		public string Name
		{
			get { return File.Name; }
		}

		public string Type
		{
			get { return null; }
		}

		public DateTime? LastModifiedUtc
		{
			get { return File.Properties.LastModified; }
		}

		public bool IsGhost
		{
			get { return false; }
		}

		public bool IsLink
		{
			get { return false; }
		}

		/// <summary>
		/// Two items are equal when their wrapped files are equal, so equal items also share a hash
		/// code.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is FileItem)
			{
				return Equals((FileItem)obj);
			}

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return File.GetHashCode();
		}

		public bool Equals(FileItem other)
		{
			return File.Equals(other.File);
		}

		/// <summary>
		/// A file with a parent folder reports that folder; a file without one reports its bucket.
		/// </summary>
		public ICloudItem GetParent()
		{
			if (File.Parent != null)
			{
				return new FolderItem(File.Parent);
			}
			return new BucketItem(File.Bucket);
		}

		public bool IsPlaceholder
		{
			get { return File.IsPlaceholder; }
		}

		/// <summary>
		/// A null parent gives the bare name and a bucket gives the file's full path. Any parent
		/// type other than a bucket or folder gives null.
		/// </summary>
		public string GetRelativePath(ICloudItem parent)
		{
			if (parent == null)
			{
				return Name;
			}

			if (parent is BucketItem)
			{
				return File.Path;
			}

			if (parent is FolderItem)
			{
				string parentPath = ((FolderItem)parent).Folder.Prefix;
				// With prefix "photos/", the name "photos/a.jpg" yields "a.jpg". A name outside
				// the prefix yields null.
				if (File.Properties.Name.Length >= parentPath.Length && File.Properties.Name.StartsWith(parentPath))
				{
					return File.Properties.Name.Substring(parentPath.Length);
				}
				return null;
			}

			return null;
		}

		#region IGetRange Members

		/// <summary>
		/// A file with no known length reports 0 here.
		/// </summary>
		long IGetRange.Length
		{
			get { return File.Properties.Length.GetValueOrDefault(); }
		}

		void IGetRange.GetRange(Stream stream, long offset, long length, bool useEtag)
		{
			File.GetRange(stream, offset, length, useEtag);
		}

		#endregion
	}
}
