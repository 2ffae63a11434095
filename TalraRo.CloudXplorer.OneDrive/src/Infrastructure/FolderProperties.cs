using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// Properties of a folder. Name is the slash-terminated path from the drive root; an empty Id
    /// means the folder is addressed by path. Remote folders are shared from another drive.
    /// </summary>
    [Serializable]
    public class FolderProperties : BaseProperties, IEquatable<FolderProperties>
    {
        public long? Size { get; internal set; }

        public string RemoteId { get; internal set; }

        public string RemoteDriveId { get; internal set; }

        public bool IsRemote { get; internal set; }

        public FolderProperties(string id, string name) : base(id, name)
        {
        }

        protected FolderProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            Size = (long?)info.GetValue("Size", typeof(long?));
            RemoteId = info.GetString("RemoteId");
            RemoteDriveId = info.GetString("RemoteDriveId");
            IsRemote = info.GetBoolean("IsRemote");
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Size", Size);
            info.AddValue("RemoteId", RemoteId);
            info.AddValue("RemoteDriveId", RemoteDriveId);
            info.AddValue("IsRemote", IsRemote);
        }

        public override bool Equals(object obj)
        {
            var eq = obj as FolderProperties;
            return eq != null ? Equals(eq) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Name.ToUpperInvariant().GetHashCode();
        }

        /// <summary>
        /// Folders are the same when their paths match (ignoring case) on the same drive.
        /// </summary>
        public bool Equals(FolderProperties other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                && string.Equals(RemoteDriveId, other.RemoteDriveId, StringComparison.OrdinalIgnoreCase);
        }
    }
}
