using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.Mount
{
    /// <summary>
    /// Base for files that can be browsed as containers of items; the mount point is itself the
    /// file that holds the data.
    /// </summary>
    [Serializable]
    public abstract class MountPoint : FileItem, IMountPoint
    {
        protected MountPoint(B2File file) : base(file) { }

        protected MountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        public abstract bool CanExtract { get; }

        public abstract bool IsReadOnly { get; }

        public bool IsCacheable { get { return false; } }

        public abstract Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token);

        public abstract ICloudItem GetParent(ICloudItem item);

        public abstract Task DownloadAsync(IMountItem item, Stream stream);
    }
}
