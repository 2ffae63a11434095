using System;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure
{
	/// <summary>
	/// A bucket of an account; folders and files are references made from it by name.
	/// </summary>
	[Serializable]
	public class B2Bucket : IEquatable<B2Bucket>
	{
		public B2Bucket(IStorageAccount account, BucketProperties properties)
		{
			if (account == null) throw new ArgumentNullException("account");
			if (properties == null) throw new ArgumentNullException("properties");
			Account = account;
			Properties = properties;
		}

		public IStorageAccount Account { get; private set; }

		public BucketProperties Properties { get; private set; }

		public string Name
		{
			get { return Properties.Name; }
		}

		/// <summary>The bucket's friendly download address.</summary>
		public string Uri
		{
			get { return BackBlazeStorage.GetDownloadUrl(Account) + "/file/" + System.Uri.EscapeDataString(Name); }
		}

		public B2Folder GetFolderReference(string name)
		{
			return new B2Folder(this, null, name.TrimEnd('/') + "/");
		}

		public B2File GetFileReference(string name)
		{
			return new B2File(this, null, new FileProperties { Name = name });
		}

		/// <summary>The folder chain of a prefix such as "a/b/" (null for an empty prefix).</summary>
		internal B2Folder GetFolder(string prefix)
		{
			B2Folder folder = null;
			foreach (var part in prefix.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
			{
				folder = folder == null ? GetFolderReference(part) : folder.GetFolderReference(part);
			}
			return folder;
		}

		internal B2File CreateFile(Json.File file, bool archived)
		{
			int slash = file.Name.LastIndexOf('/');
			return new B2File(this, slash < 0 ? null : GetFolder(file.Name.Substring(0, slash + 1)), new FileProperties
				{
					Id = file.Id,
					Name = file.Name,
					Length = file.Length,
					LastModified = file.UploadTime.HasValue ? BackBlazeStorage.Epoch.AddMilliseconds(file.UploadTime.Value) : (DateTime?)null,
					IsArchived = archived
				});
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as B2Bucket);
		}

		public bool Equals(B2Bucket other)
		{
			return other != null && Account.Equals(other.Account) && string.Equals(Name, other.Name, StringComparison.Ordinal);
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}
}
