// Server properties of a file; Name is its full path from the drive root.
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    [Serializable]
    public class FileProperties : BaseProperties, IEquatable<FileProperties>
    {
        public FileProperties(string name)
            : base(name)
        {
        }

        protected FileProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ETag = info.GetString("ETag");
            LastModifiedUtc = (DateTime?)info.GetValue("LastModifiedUtc", typeof(DateTime?));
            Length = (long?)info.GetValue("Length", typeof(long?));
        }

        public string ETag { get; set; }

        public DateTime? LastModifiedUtc { get; set; }

        public long? Length { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ETag", ETag);
            info.AddValue("LastModifiedUtc", LastModifiedUtc, typeof(DateTime?));
            info.AddValue("Length", Length, typeof(long?));
        }

        public bool Equals(FileProperties other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as FileProperties);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
