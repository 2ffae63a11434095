using System;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure
{
	/// <summary>
	/// A bucket's ID, name and type (public buckets are readable by anyone).
	/// </summary>
	[Serializable]
	public class BucketProperties
	{
		public BucketProperties(string id, string name)
			: this(id, name, false)
		{
		}

		public BucketProperties(string id, string name, bool isPublic)
		{
			Id = id;
			Name = name;
			IsPublic = isPublic;
		}

		public string Id { get; private set; }

		public string Name { get; private set; }

		public bool IsPublic { get; private set; }
	}
}
