/*
 * Holds a file's content headers, length and copy state, and round-trips part of them through .NET
 * binary serialization on top of what BaseProperties stores. Only the six header strings and
 * Length are written by GetObjectData and read back by the protected constructor, so every
 * copy-related value comes back at its default after a round trip. Two instances compare equal,
 * and hash alike, when their names match ignoring case.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public class FileProperties : BaseProperties, IEquatable<FileProperties>
    {
        public FileProperties(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Each key read here must match a key written in GetObjectData, or deserialization throws.
        /// </summary>
        protected FileProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            this.CacheControl = info.GetString("CacheControl");
            this.ContentEncoding = info.GetString("ContentEncoding");
            this.ContentLanguage = info.GetString("ContentLanguage");
            this.ContentMD5 = info.GetString("ContentMD5");
            this.ContentType = info.GetString("ContentType");
            this.ContentDisposition = info.GetString("ContentDisposition");
            this.Length = info.GetInt64("Length");
        }

        public string CacheControl { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentLanguage { get; set; }

        public string ContentMD5 { get; set; }

        public string ContentType { get; set; }

        public string ContentDisposition { get; set; }

        /// <summary>
        /// Folder.GetFileReference sets this to -1, so a reference is never mistaken for a
        /// zero-byte file.
        /// </summary>
        public Int64 Length { get; internal set; }

        /// <summary>
        /// These copy fields are left out of GetObjectData and the serialization constructor, so
        /// they are null or default after deserialization.
        /// </summary>
        public DateTime? CopyCompletedAt { get; internal set; }

        public CopyStatus CopyStatus { get; internal set; }

        public string CopyStatusDescription { get; internal set; }

        public string CopySource { get; internal set; }

        public Int64? CopyBytesSoFar { get; internal set; }

        public Int64? CopyBytesTotal { get; internal set; }

        public string CopyId { get; internal set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue("CacheControl", CacheControl);
            info.AddValue("ContentEncoding", ContentEncoding);
            info.AddValue("ContentLanguage", ContentLanguage);
            info.AddValue("ContentMD5", ContentMD5);
            info.AddValue("ContentType", ContentType);
            info.AddValue("ContentDisposition", ContentDisposition);
            info.AddValue("Length", Length);
        }

        /// <summary>
        /// Lowercasing keeps the hash consistent with the case-insensitive Equals: "Report.TXT" and
        /// "report.txt" compare equal and get the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Name.ToLower().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            FileProperties item = obj as FileProperties;

            if (item != null) { return Equals(item); }

            // Objects that are not FileProperties fall back to the base comparison.
            return base.Equals(obj);
        }

        public bool Equals(FileProperties other) =>
            string.Equals(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
    }
}
