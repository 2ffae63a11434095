using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// Properties of a file. Name is the path from the drive root; an empty Id means the file is
    /// addressed by path.
    /// </summary>
    [Serializable]
    public class FileProperties : BaseProperties, IEquatable<FileProperties>
    {
        public long? Length { get; internal set; }

        public string ETag { get; internal set; }

        public DateTime? LastModifiedUtc { get; internal set; }

        public DateTime? CreatedUtc { get; internal set; }

        public string MimeType { get; internal set; }

        public string WebUrl { get; internal set; }

        public string DownloadUrl { get; internal set; }

        public FileProperties(string id, string name) : base(id, name)
        {
        }

        protected FileProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Length = (long?)info.GetValue("Length", typeof(long?));
            ETag = info.GetString("ETag");
            LastModifiedUtc = (DateTime?)info.GetValue("LastModified", typeof(DateTime?));
            CreatedUtc = (DateTime?)info.GetValue("Created", typeof(DateTime?));
            MimeType = info.GetString("MimeType");
            WebUrl = info.GetString("WebUrl");
            DownloadUrl = info.GetString("DownloadUrl");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Length", Length);
            info.AddValue("ETag", ETag);
            info.AddValue("LastModified", LastModifiedUtc);
            info.AddValue("Created", CreatedUtc);
            info.AddValue("MimeType", MimeType);
            info.AddValue("WebUrl", WebUrl);
            info.AddValue("DownloadUrl", DownloadUrl);
        }

        public override bool Equals(object obj)
        {
            var eq = obj as FileProperties;
            return eq != null ? Equals(eq) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Name.ToUpperInvariant().GetHashCode();
        }

        public bool Equals(FileProperties other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
