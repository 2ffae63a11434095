/*
 * Holds an item's Id and Name and serializes them by hand through ISerializable. The public
 * constructor requires a non-null name and leaves Id null until internal code sets it.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.GoogleDrive
{
	[Serializable]
	public class BaseProperties : ISerializable
	{
		public BaseProperties(String name)
		{
			if (name == null)
				throw new ArgumentNullException(nameof(name));

			Name = name;
		}

		/// <summary>
		/// Deserialization constructor. It reads the two keys that GetObjectData writes, so
		/// renaming either property also renames its stored key.
		/// </summary>
		protected BaseProperties(SerializationInfo info, StreamingContext context)
		{
			Id = info.GetString(nameof(Id));
			Name = info.GetString(nameof(Name));
		}

		public override string ToString()
		{
			return Name;
		}

		public String Id { get; internal set; }
		public String Name { get; internal set; }

		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue(nameof(Id), Id);
			info.AddValue(nameof(Name), Name);
		}
	}
}
