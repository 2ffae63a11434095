using System.IO;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TalraRo.CloudXplorer.AzureFiles.Mount
{
    /// <summary>
    /// Base for share files that can be browsed as containers of items; the mount point is itself the
    /// file that holds the data.
    /// </summary>
    [Serializable]
    public abstract class MountPoint : FileItem, IMountPoint, ICacheBehavior, ISerializable
    {
        public MountPoint(Infrastructure.File file) : base(file) { }

        protected MountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public abstract bool CanExtract { get; }
        public abstract bool IsReadOnly { get; }
        /// <summary>
        /// Listings come from the file's contents, so they are never cached.
        /// </summary>
        public bool IsCacheable { get { return false; } }

        public abstract Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token);
        public abstract ICloudItem GetParent(ICloudItem item);
        public abstract Task DownloadAsync(IMountItem item, Stream stream);
    }
}
