/*
 * Defines serializable property holders for Google Storage items: BaseProperties carries a
 * required name, and BucketProperties adds a creation time and name-based equality. Each class
 * writes its fields into SerializationInfo in GetObjectData and reads them back in its protected
 * serialization constructor. A subclass must therefore call the base in both directions and use
 * the same key names.
 */
using System;
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
	[Serializable]
    public class BaseProperties : System.Runtime.Serialization.ISerializable
    {
        public string Name { get; internal set; }

        /// <summary>
        /// A null name is rejected, so ToString and BucketProperties' hashing and equality can rely
        /// on Name.
        /// </summary>
        public BaseProperties(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
        }

        protected BaseProperties(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.Name = info.GetString("Name");
        }

        public override string ToString()
        {
            return this.Name;
        }

        public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Name", this.Name);
        }
    }

	[Serializable]
	public class BucketProperties : BaseProperties, System.Runtime.Serialization.ISerializable, IEquatable<BucketProperties>
	{
		public DateTime CreatedAt { get; internal set; }
		
		public BucketProperties(string name) : base(name)
		{}

		protected BucketProperties(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			// Reads the value GetObjectData stored under the same "CreatedAt" key.
			this.CreatedAt = info.GetDateTime("CreatedAt");
		}

        public override bool Equals(object obj)
        {
            var other = obj as BucketProperties;
            if (other != null)
            {
                return this.Equals(other);
            }

            // For any other type this falls back to reference equality.
            return base.Equals(obj);
        }

	    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("CreatedAt", CreatedAt);
		}

		public override int GetHashCode()
        {
            return this.Name.GetHashCode();
        }

        public bool Equals(BucketProperties other)
        {
            // Names compare ignoring case under the current culture, so "Logs" equals "logs".
            return string.Equals(this.Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
	}
}
