using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    /// <summary>
    /// General properties for a virtual folder.
    /// </summary>
    [Serializable]
    public class FolderProperties : BaseProperties, IEquatable<FolderProperties>
    {
        /// <summary>
        /// Indicates if the folder has been shared.
        /// </summary>
        public bool IsShared { get; internal set; }

        /// <summary>
        /// ETag for the resource.
        /// </summary>
        public string ETag { get; internal set; }

        /// <summary>
        /// The last modification time or <c>null</c> if not known.
        /// </summary>
        public DateTime? LastModifiedUtc { get; internal set; }

        /// <summary>
        /// The creation time or <c>null</c> if not known.
        /// </summary>
        public DateTime? CreatedUtc { get; internal set; }

        /// <summary>
        /// Serialized under the "Owner" key; it can be null when the service listed no owners.
        /// </summary>
        public Identity Owner { get; internal set; }

        /// <summary>
        /// Initializes a new <c>FolderProperties</c> instance with the specified name.
        /// </summary>
        public FolderProperties(string name)
            : base(name)
        {

		}

		/// <summary>
		/// Initializes a new <c>FolderProperties</c> instance with data from a serialized stream.
		/// </summary>
		protected FolderProperties(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Each key read here must match a key written in GetObjectData; otherwise
			// deserialization throws.
			CreatedUtc 		= (DateTime?)info.GetValue("Created", typeof(DateTime?));
			LastModifiedUtc = (DateTime?)info.GetValue("LastModified", typeof(DateTime?));
			ETag 			= info.GetString("ETag");
            IsShared 		= info.GetBoolean("IsShared");
            Owner 			= (Identity)info.GetValue("Owner", typeof(Identity));
		}

        /// <inheritdoc />
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);

			info.AddValue("Created", CreatedUtc);
			info.AddValue("LastModified", LastModifiedUtc);
			info.AddValue("ETag", ETag);
            info.AddValue("IsShared", IsShared);
            info.AddValue("Owner", Owner);

		}

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Equals may compare by Id or by a culture-sensitive Name, so only a constant
            // value hashes every pair of equal folders alike.
            return 0;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            FolderProperties folderProperties = obj as FolderProperties;
            if (folderProperties != null)
            {
                return Equals(folderProperties);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Indicates if the specified object is equal to the current instance.
        /// </summary>
        public bool Equals(FolderProperties other)
        {
            // The comparison falls back to a culture-sensitive Name comparison only when either Id
            // is missing; when both Ids exist, Ids decide equality regardless of name.
            if (string.IsNullOrEmpty(this.Id) || string.IsNullOrEmpty(other.Id))
            {
                return string.Equals(this.Name, other.Name, StringComparison.CurrentCulture);
            }

            return string.Equals(this.Id, other.Id, StringComparison.InvariantCulture);
        }
    }
}
