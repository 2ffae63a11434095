/*
 * Abstract base for a blob that is opened and browsed as a container of its own entries. It is a
 * BlobItem built on the archive blob and is deserialized through BlobItem's constructor. It is
 * never cacheable. Listing, parent lookup and content extraction are left to subclasses.
 */
using System.IO;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Serializable]
    public abstract class MountPoint : BlobItem, IMountPoint, ICacheBehavior, ISerializable
    {
        public MountPoint(Blob blob) : base(blob) { }

        protected MountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public abstract bool CanExtract { get; }
        public abstract bool IsReadOnly { get; }
        public bool IsCacheable { get { return false; } }

        /// <summary>
        /// Subclasses return the entries under prefix, shaped by the behavior flags.
        /// </summary>
        public abstract Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token);
        public abstract ICloudItem GetParent(ICloudItem item);
        public abstract Task DownloadAsync(IMountItem item, Stream stream);
    }
}
