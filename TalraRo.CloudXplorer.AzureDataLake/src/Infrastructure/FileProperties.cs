/*
 * Extends BaseProperties with an optional length and last-modified time for a file, adding both to
 * serialization under "Length" and "LastModified". Equality and hashing use only Name, compared
 * case-insensitively in the current culture, so entries that differ only in size or timestamp are
 * equal.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    [Serializable]
    public class FileProperties : BaseProperties, ISerializable, IEquatable<FileProperties>
    {
        /// <summary>
        /// Null when the size is unknown; File.GetAsync then treats it as 0.
        /// </summary>
        public long? Length { get; internal set; }

        public DateTime? LastModifiedUtc { get; internal set; }

        public FileProperties(string name) : base(name)
        {
        }

        protected FileProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Stored under the key "LastModified", not under the property name; GetObjectData uses
            // the same key.
            this.LastModifiedUtc = (DateTime?)info.GetValue("LastModified", typeof(DateTime?));
            // Length may be null, so it is read back as a nullable value.
            this.Length = (long?)info.GetValue("Length", typeof(long?));
        }

        public override bool Equals(object obj)
        {
            var properties = obj as FileProperties;
            // Any other object falls back to reference equality.
            return properties != null ? this.Equals(properties) : base.Equals(obj);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("LastModified", this.LastModifiedUtc);
            info.AddValue("Length", this.Length);
        }

        public override int GetHashCode()
        {
            // Hash uses the same case-insensitive comparison of Name as Equals.
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(base.Name);
        }

        public bool Equals(FileProperties other)
        {
            // E.g. "Dir/A.txt" and "dir/a.txt" are equal, whatever their lengths.
            return string.Equals(base.Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
