using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    /// <summary>
    /// General properties for a file.
    /// </summary>
    [Serializable]
    public class FileProperties : BaseProperties, IEquatable<FileProperties>
    {
        /// <summary>
        /// File length in bytes or <c>null</c> if not known.
        /// </summary>
        public long? Length { get; internal set; }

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
        /// The identity of the last user to modify this instance.
        /// </summary>
        public Identity LastModifiedBy { get; internal set; }

        /// <summary>
        /// The description for the file.
        /// </summary>
        public string Description { get; internal set; }

        /// <summary>
        /// The web address for this file or <c>null</c> if not known.
        /// </summary>
        public string WebUrl { get; internal set; }

        /// <summary>
        /// The direct download address or <c>null</c> if not known.
        /// </summary>
        public string DownloadUrl { get; internal set; }

        /// <summary>
        /// The mime type of the file.
        /// </summary>
        public string MimeType { get; internal set; }

        /// <summary>
        /// Indicates if the file is a Google document (Doc, Sheet, etc.).
        /// </summary>
        public bool IsGoogleDoc { get; internal set; }

        public Identity Owner { get; internal set; }

        public IDictionary<string, string> ExportLinks { get; internal set; }

        public string RevisionId { get; internal set; }

        /// <summary>
        /// Initializes a new <c>FileProperties</c> instance with the specified name.
        /// </summary>
        public FileProperties(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Initializes a new <c>FileProperties</c> instance with data from a serialized stream.
        /// </summary>
        protected FileProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Each key read here must match a key written in GetObjectData; a missing key throws
            // SerializationException, so renaming a key on one side alone breaks reading
            // previously serialized data.
            CreatedUtc          = (DateTime?)info.GetValue("Created", typeof(DateTime?));
            LastModifiedUtc     = (DateTime?)info.GetValue("LastModified", typeof(DateTime?));
            ETag                = info.GetString("ETag");
            Length              = (long?)info.GetValue("Length", typeof(long?));
            Owner               = (Identity)info.GetValue("Owner", typeof(Identity));
            LastModifiedBy      = (Identity)info.GetValue("LastModifiedBy", typeof(Identity));
            Description         = info.GetString("Description");
            WebUrl              = info.GetString("WebUrl");
            DownloadUrl         = info.GetString("DownloadUrl");
            MimeType     		= info.GetString("MimeType");
            IsGoogleDoc  		= info.GetBoolean("IsGoogleDoc");
			// Stored under "Revision", not "RevisionId"; the key must stay in step with
			// GetObjectData.
			RevisionId   		= info.GetString("Revision");
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            FileProperties fileProperties = obj as FileProperties;
            if (fileProperties != null)
            {
                return Equals(fileProperties);
            }
            // Non-FileProperties arguments, including null, fall through to the base comparison.
            return base.Equals(obj);
        }

        /// <inheritdoc />
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base data is written first so the inherited fields share the same
            // SerializationInfo as the keys added below.
            base.GetObjectData(info, context);

            info.AddValue("Created", CreatedUtc);
            info.AddValue("LastModified", LastModifiedUtc);
            info.AddValue("ETag", ETag);
            info.AddValue("Length", Length);
            info.AddValue("Owner", Owner);
            info.AddValue("LastModifiedBy", LastModifiedBy);
            info.AddValue("Description", Description);
            info.AddValue("WebUrl", WebUrl);
            info.AddValue("DownloadUrl", DownloadUrl);
            info.AddValue("MimeType", MimeType);
            info.AddValue("IsGoogleDoc", IsGoogleDoc);
            info.AddValue("Revision", RevisionId);

        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // Equals may compare by Id or by Name depending on which Ids are known, so no single
            // property gives equal hash codes for all equal instances; a constant keeps them equal.
            return 0;
        }

        /// <summary>
        /// Indicates if the specified object is equal to the current instance.
        /// </summary>
        public bool Equals(FileProperties other)
        {
            // Names are compared only when either side has no Id yet, such as a reference built
            // from a path before the service has assigned one. Two items with the same Name but
            // different Ids are therefore unequal once both Ids are known.
            if (string.IsNullOrEmpty(this.Id) || string.IsNullOrEmpty(other.Id))
            {
                return string.Equals(this.Name, other.Name, StringComparison.CurrentCulture);
            }

            return string.Equals(this.Id, other.Id, StringComparison.InvariantCulture);
        }
    }
}
