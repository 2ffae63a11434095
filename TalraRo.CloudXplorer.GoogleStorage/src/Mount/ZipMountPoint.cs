using System;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using Ionic.Zip;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using System.Threading.Tasks;
using System.Collections.Generic;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Properties;
using System.Threading;

namespace TalraRo.CloudXplorer.GoogleStorage.Mount
{
    [Serializable]
    public class ZipMountPoint : MountPoint, ISerializable
    {
        private volatile ZipFile m_zip;
        private Dictionary<string, ZipEntry> m_entryCache;
        private object m_lockObj = new object();

        public ZipMountPoint(GsObject obj)
            : base(obj)
        {
        }

        protected ZipMountPoint(SerializationInfo info, StreamingContext context)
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
        /// Double-checked locking. m_zip is volatile so the second check sees a value set by
        /// another thread, and the archive is read from the stored object only once.
        /// </summary>
        private void Initialize()
        {
            if (m_zip == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        if (m_zip == null)
                        {
                            m_zip = ZipFile.Read(new ObjectStream<ObjectItem>(new ObjectItem(this.Object), true));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Read failures are wrapped in the CannotReadZip message, using the inner
                        // exception where there is one.
                        throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();
            var seps = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            lock (m_lockObj)
            {
                try
                {
                    IEnumerable<ZipEntry> entries = m_zip.Entries.AsEnumerable();

                    if (string.IsNullOrEmpty(prefix) == false)
                    {
                        entries = entries.Where(x => x.FileName.Length > prefix.Length &&
                            x.FileName.StartsWith(prefix, StringComparison.CurrentCulture));
                    }

                    IEnumerable<ZipMountInfo> infoEntries;
                    if (behavior.HasFlag(ListBehavior.FlattenHierarchy) == false)
                    {
                        infoEntries = entries.Select(x =>
                        {
                            var begin = string.IsNullOrEmpty(prefix) ? 0 : prefix.Length;
                            // Searching from the prefix length finds the first separator below the
                            // current level. For prefix "a/" and entry "a/b/c.txt" it finds index
                            // 3, giving the folder "a/b/".
                            var index = x.FileName.IndexOfAny(seps, begin);
                            // No separator, or only a trailing one, means the entry sits directly
                            // at this level and keeps its own directory flag.
                            if (index < 0 || index == x.FileName.Length - 1)
                            {
                                return new ZipMountInfo(this, x.IsDirectory, x.FileName);
                            }
                            var name = x.FileName.Substring(0, index + 1);
                            return new ZipMountInfo(this, true, name);
                        }).GroupBy(x => x.Name, StringComparer.CurrentCulture).Select(x => x.First());
                    }
                    else
                    {
                        infoEntries = entries.Select(x => new ZipMountInfo(this, x.IsDirectory, x.FileName));
                    }

                    if (behavior.HasFlag(ListBehavior.Files) == false)
                    {
                        infoEntries = infoEntries.Where(x => x.IsDirectory);
                    }

                    if (behavior.HasFlag(ListBehavior.Folders) == false)
                    {
                        infoEntries = infoEntries.Where(x => x.IsDirectory == false);
                    }

                    // ToList runs the query inside the lock, while the archive is being read;
                    // returning the lazy query would enumerate it after the lock is released.
                    return Task.FromResult(infoEntries.Select<ZipMountInfo, ICloudItem>(x =>
                        {
                            if (x.IsDirectory)
                            {
                                return new MountFolderItem(this, x);
                            }
                            return new MountBlobItem(this, x);
                        }).ToList().AsEnumerable());
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        public override ICloudItem GetParent(ICloudItem item)
        {
            var mountInfo = (ZipMountInfo)((IMountItem)item).MountInfo;
            var seps = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            var trimmed = mountInfo.Prefix.TrimEnd(seps);
            var index = trimmed.LastIndexOfAny(seps);
            // Index 0 or -1 means the item is at the archive root, so the mount point itself is
            // the parent.
            if (index > 0)
            {
                // The substring is taken from the untrimmed prefix, so the parent keeps its
                // trailing separator. For "a/b/c.txt" it gives "a/b/".
                var newPrefix = mountInfo.Prefix.Substring(0, index + 1);
                return new MountFolderItem(this, new ZipMountInfo(this, true, newPrefix));
            }
            return this;
        }

        public ZipEntry FindEntry(bool isDirectory, string prefix)
        {
            Initialize();
            lock (m_lockObj)
            {
                try
                {
                    if (m_entryCache == null)
                    {
                        // The dictionary is built once per mount point, and lookups match whole
                        // file names with current-culture rules. ToDictionary throws if two
                        // entries have the same name, and that error comes out as CannotReadZip.
                        m_entryCache = m_zip.Entries.ToDictionary(x => x.FileName, x => x, StringComparer.CurrentCulture);
                    }
                    ZipEntry entry;
                    // A name match with a different directory flag counts as not found.
                    if (m_entryCache.TryGetValue(prefix, out entry) && entry.IsDirectory == isDirectory)
                    {
                        return entry;
                    }
                    return null;
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        public override Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    var zipInfo = (ZipMountInfo)((MountBlobItem)item).MountInfo;
                    if (zipInfo.IsDirectory == false)
                    {
                        // Extraction opens its own ZipFile, separate from the shared m_zip and
                        // outside the lock. Items that are not blobs, and names that are not
                        // found, write nothing to the stream.
                        using (var zipStream = new ObjectStream<ObjectItem>(new ObjectItem(this.Object), true))
                        using (var zip = ZipFile.Read(zipStream))
                        if (zip != null)
                        {
                            var entry = zip.Entries.FirstOrDefault(x => string.Equals(x.FileName, zipInfo.Prefix, StringComparison.CurrentCulture));
                            if (entry != null)
                            {
                                entry.Extract(stream);
                            }
                        }
                    }
                }
                // Extraction runs synchronously, so an already completed task is returned.
                return Task.WhenAll();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
            }
        }
    }
}
