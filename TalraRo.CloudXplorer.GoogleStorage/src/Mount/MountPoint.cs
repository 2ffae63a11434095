using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.Mount
{
    /// <summary>
    /// An object browsed as a folder of the entries it holds; the mount point is the object itself.
    /// </summary>
    [Serializable]
    public abstract class MountPoint : ObjectItem, IMountPoint, ICacheBehavior, ISerializable
    {
        protected MountPoint(GsObject obj) : base(obj) { }

        protected MountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public abstract bool CanExtract { get; }

        public abstract bool IsReadOnly { get; }

        /// <summary>
        /// Listings come from the object's contents, so they are never cached.
        /// </summary>
        public bool IsCacheable { get { return false; } }

        public abstract Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token);

        public abstract ICloudItem GetParent(ICloudItem item);

        public abstract Task DownloadAsync(IMountItem item, Stream stream);
    }
}
