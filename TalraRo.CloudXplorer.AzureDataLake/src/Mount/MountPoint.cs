using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Azure.DataLake.Infrastructure;
using File = TalraRo.CloudXplorer.Azure.DataLake.Infrastructure.File;

namespace TalraRo.CloudXplorer.Azure.DataLake.Mount
{
    /// <summary>
    /// Base for a cloud file that can be opened like a folder; it stays a FileItem so it still
    /// shows up as a file in its own parent listing.
    /// </summary>
    [Serializable]
    public abstract class MountPoint : FileItem, IMountPoint, ISerializable, ICacheBehavior
    {
        public MountPoint(File file) : base(file)
        {
        }

        protected MountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public abstract bool CanExtract { get; }
        public abstract bool IsReadOnly { get; }
        public abstract Task<System.Collections.Generic.IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token);
        public abstract ICloudItem GetParent(ICloudItem item);
        public abstract Task DownloadAsync(IMountItem item, Stream stream);

        /// <summary>
        /// Mount points are never cached, so listings always go back to the disk's contents.
        /// </summary>
        public bool IsCacheable
        {
            get { return false; }
        }
    }
}
