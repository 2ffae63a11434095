/*
 * Mounts an ISO 9660 image stored in a blob as a read-only folder tree, reading it through
 * DiscUtils' CDReader. The reader is opened lazily over a stream on the blob and shared under one
 * lock by listing and entry lookup. Listed items wrap an IsoMountInfo holding the path inside the
 * image, and those infos call back into FindEntry for their details. Downloads open their own
 * reader. Failures are rethrown as ApplicationException with the CannotReadIso message.
 */
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using DiscUtils;
using DiscUtils.Iso9660;
using DiscUtils.Streams;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.IO;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Serializable()]
    public class IsoMountPoint : MountPoint, ISerializable
    {
        /// <summary>
        /// Shared reader created by Initialize. It is volatile so the unlocked null check observes
        /// a complete assignment.
        /// </summary>
        private volatile CDReader m_reader;
        private object m_lockObj = new object();

        public IsoMountPoint(Blob blob)
            : base(blob)
        {

        }

        protected IsoMountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }

        public override bool CanExtract
        {
            get { return true; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        /// <summary>
        /// Uses double-checked locking, so the reader is built once and later calls skip the lock.
        /// A failed open leaves the field null, and the next call retries.
        /// </summary>
        private void Initialize()
        {
            if (m_reader == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        if (m_reader == null)
                        {
                            m_reader = new CDReader(new ObjectStream<BlobItem>(new BlobItem(Blob), true), true);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(string.Format(Properties.Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            // Flattening switches both queries to recurse through every subdirectory under the
            // prefix.
            SearchOption searchOption = behavior.HasFlag(ListBehavior.FlattenHierarchy) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;

            lock (m_lockObj)
            {
                try
                {
                    List<ICloudItem> mountInfos = new List<ICloudItem>();

                    // Folders are added before files, and each query runs only when its flag is
                    // set.
                    if (behavior.HasFlag(ListBehavior.Folders))
                    {
                        var dirs = m_reader.GetDirectories(prefix, "*.*", searchOption);
                        mountInfos.AddRange(dirs.Select(x => new MountFolderItem(this, new IsoMountInfo(this, true, x))));
                    }

                    if (behavior.HasFlag(ListBehavior.Files))
                    {
                        var files = m_reader.GetFiles(prefix, "*.*", searchOption);
                        mountInfos.AddRange(files.Select(x => new MountBlobItem(this, new IsoMountInfo(this, false, x))));
                    }

                    return Task.FromResult(mountInfos.AsEnumerable());
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Properties.Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        /// <summary>
        /// Cuts the prefix at its last separator without keeping it. "a\b\c.txt" gives folder
        /// "a\b". A top-level path, with no separator or one only at index 0, returns the mount
        /// point itself.
        /// </summary>
        public override ICloudItem GetParent(ICloudItem item)
        {
            IsoMountInfo mountInfo = (IsoMountInfo)((IMountItem)item).MountInfo;

            char[] sep = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            int index = mountInfo.Prefix.TrimEnd(sep).LastIndexOfAny(sep);

            if (index > 0)
            {
                string prefix = mountInfo.Prefix.Substring(0, index);
                return new MountFolderItem(this, new IsoMountInfo(this, true, prefix));
            }
            else
            {
                return this;
            }
        }

        /// <summary>
        /// Picks a file or directory lookup from isDirectory. An entry that is missing or reports
        /// Exists false becomes null, so callers test only for null.
        /// </summary>
        public DiscFileSystemInfo FindEntry(bool isDirectory, string prefix)
        {
            Initialize();

            lock (m_lockObj)
            {
                try
                {
                    DiscFileSystemInfo entry;
                    if (!isDirectory)
                        entry = m_reader.GetFileInfo(prefix);
                    else
                        entry = m_reader.GetDirectoryInfo(prefix);

                    return entry?.Exists == true ? entry : null;
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Properties.Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        /// <summary>
        /// Only file items are copied. Each call opens its own reader, outside the lock and
        /// separate from the cached one. Because the method is async, errors raised while copying
        /// are also wrapped.
        /// </summary>
        public override async Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    IsoMountInfo info = (IsoMountInfo)((MountBlobItem)item).MountInfo;

                    var reader = new CDReader(new ObjectStream<BlobItem>(new BlobItem(Blob), true), true);
                    using (SparseStream source = reader.OpenFile(info.Prefix, FileMode.Open, FileAccess.Read))
                    {
                        // A null stream from OpenFile writes nothing, and the download completes
                        // without data.
                        if (source != null)
                        {
                            await source.CopyToAsync(stream);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format(Properties.Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
            }
        }
    }
}
