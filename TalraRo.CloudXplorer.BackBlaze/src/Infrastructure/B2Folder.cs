using System;
using System.Linq;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure
{
	/// <summary>
	/// A name prefix ending in '/' inside a bucket. It exists while a file's name starts with it;
	/// an empty folder holds a placeholder file.
	/// </summary>
	[Serializable]
	public class B2Folder : IEquatable<B2Folder>
	{
		public B2Folder(B2Bucket bucket, B2Folder parent, string prefix)
		{
			Bucket = bucket;
			Parent = parent;
			Prefix = prefix;
		}

		public B2Bucket Bucket { get; private set; }

		public B2Folder Parent { get; private set; }

		public string Prefix { get; private set; }

		public string Name
		{
			get { return Prefix.TrimEnd('/').Split('/').Last(); }
		}

		public string Uri
		{
			get { return Bucket.Uri + "/" + Prefix; }
		}

		public B2Folder GetFolderReference(string name)
		{
			return new B2Folder(Bucket, this, Prefix + name.TrimEnd('/') + "/");
		}

		public B2File GetFileReference(string name)
		{
			return new B2File(Bucket, this, new FileProperties { Name = Prefix + name });
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as B2Folder);
		}

		public bool Equals(B2Folder other)
		{
			return other != null && Bucket.Equals(other.Bucket) && string.Equals(Prefix, other.Prefix, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return Prefix.GetHashCode();
		}
	}
}
