/*
 * Mounts a zip archive stored in a blob so its entries can be browsed and downloaded as items. The
 * archive is read once, on first use, from a stream over the blob. That archive and a name lookup
 * table built from it are shared state, and all access to them runs under one lock. Listing turns
 * entry names into ZipMountInfo values and wraps them as folder or file items. Each download opens
 * its own stream and archive instead. Read failures are rethrown as ApplicationException with the
 * CannotReadZip message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using Ionic.Zip;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Serializable]
    public class ZipMountPoint : MountPoint
    {
        /// <summary>
        /// The field is volatile so the unlocked null check in Initialize sees an archive that
        /// another thread has fully published.
        /// </summary>
        private volatile ZipFile m_zip;
        /// <summary>
        /// Built on the first FindEntry call, keyed by the entry's file name with a case-sensitive
        /// culture comparison.
        /// </summary>
        private Dictionary<string, ZipEntry> m_entryCache;
        private object m_lockObj = new object();

        public ZipMountPoint(Blob blob) : base(blob) { }

        protected ZipMountPoint(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }

        public override bool CanExtract { get { return true; } }
        public override bool IsReadOnly { get { return true; } }

        private void Initialize()
        {
            // Double-checked locking: the outer check skips the lock once the archive is loaded,
            // and the inner check stops two waiting threads from both reading it.
            if (m_zip == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        if (m_zip == null)
                        {
                            m_zip = ZipFile.Read(new ObjectStream<BlobItem>(new BlobItem(this.Blob), true));
                        }
                    }
                    catch (Exception e)
                    {
                        // The message describes the inner exception when there is one.
                        throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            char[] toSplit = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

            // Listing runs under the lock because it reads the shared archive.
            lock (m_lockObj)
            {
                try
                {
                    IEnumerable<ZipEntry> list = m_zip.Entries.AsEnumerable();

                    if (!string.IsNullOrEmpty(prefix))
                    {
                        // Only entries that start with the prefix and are strictly longer than it
                        // are listed, so an entry named exactly like the prefix is excluded.
                        list = list.Where(x => x.FileName.Length > prefix.Length && x.FileName.StartsWith(prefix));
                    }

                    IEnumerable<ZipMountInfo> mounts;

                    if (!behavior.HasFlag(ListBehavior.FlattenHierarchy))
                    {
                        mounts = list.Select(x =>
                        {
                            // Finds the first separator after the prefix. If there is none, or it
                            // is the last character, the entry is a direct child and keeps its own
                            // name and kind. Otherwise the name is cut just after that separator
                            // and becomes a folder. With prefix "docs/", "docs/a.txt" stays a file
                            // and "docs/sub/b.txt" becomes folder "docs/sub/".
                            int startIndex = string.IsNullOrEmpty(prefix) ? 0 : prefix.Length;
                            int index = x.FileName.IndexOfAny(toSplit, startIndex);
                            if (index < 0 || index == x.FileName.Length - 1)
                            {
                                return new ZipMountInfo(this, x.IsDirectory, x.FileName);
                            }
                            else
                            {
                                string name = x.FileName.Substring(0, index + 1);
                                return new ZipMountInfo(this, true, name);
                            }
                        })
                        .GroupBy(x => x.Name, StringComparer.CurrentCulture)
                        .Select(x => x.First());
                    }
                    else
                    {
                        // Flattened mode lists every matching entry at any depth, with its own
                        // name and kind.
                        mounts = list.Select(x => new ZipMountInfo(this, x.IsDirectory, x.FileName));
                    }

                    // Both filters apply, so with neither Files nor Folders set the result is
                    // empty.
                    if (!behavior.HasFlag(ListBehavior.Files))
                    {
                        mounts = mounts.Where(x => x.IsDirectory);
                    }

                    if (!behavior.HasFlag(ListBehavior.Folders))
                    {
                        mounts = mounts.Where(x => !x.IsDirectory);
                    }

                    // ToList runs the lazy query while the lock is still held, because the query
                    // reads the shared archive.
                    return Task.FromResult(mounts.Select<ZipMountInfo, ICloudItem>(x =>
                        {
                            if (x.IsDirectory) return new MountFolderItem(this, x);
                            return new MountBlobItem(this, x);
                        }).ToList().AsEnumerable<ICloudItem>()
                    );
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                }
            }
        }

        public override ICloudItem GetParent(ICloudItem item)
        {
            // The item must be a mount item whose info is a ZipMountInfo, or the casts throw.
            ZipMountInfo mount = (ZipMountInfo)((IMountItem)item).MountInfo;

            char[] toSplit = new char[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Trailing separators are trimmed before the last separator is searched, so
            // "a/b/c.txt" gets parent folder "a/b/" and "a/b/" gets "a/". An entry with no inner
            // separator gets the mount point itself as its parent.
            int lastIndex = mount.Prefix.TrimEnd(toSplit).LastIndexOfAny(toSplit);
            if (lastIndex > 0)
            {
                string name = mount.Prefix.Substring(0, lastIndex + 1);
                return new MountFolderItem(this, new ZipMountInfo(this, true, name));
            }
            else
            {
                return this;
            }
        }

        /// <summary>
        /// Returns the entry whose name equals prefix exactly and whose directory flag matches
        /// isDirectory, or null otherwise. Building the table throws on duplicate entry names, and
        /// that error surfaces as ApplicationException.
        /// </summary>
        public ZipEntry FindEntry(bool isDirectory, string prefix)
        {
            Initialize();

            lock (m_lockObj)
            {
                try
                {
                    if (m_entryCache == null)
                    {
                        m_entryCache = m_zip.Entries.ToDictionary(x => x.FileName, x => x, StringComparer.CurrentCulture);
                    }

                    ZipEntry entry;
                    if (m_entryCache.TryGetValue(prefix, out entry) && entry.IsDirectory == isDirectory)
                    {
                        return entry;
                    }
                    return null;
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                }
            }
        }

        /// <summary>
        /// Only file entries write anything. Folder items and other item kinds complete without
        /// output, and so does a name with no matching entry. Each call reads a separate archive
        /// from a new blob stream and disposes both afterwards, so it neither uses the shared
        /// archive nor takes the lock.
        /// </summary>
        public override Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    ZipMountInfo zipInfo = (ZipMountInfo)((MountBlobItem)item).MountInfo;
                    if (!zipInfo.IsDirectory)
                    {
                        using (Stream blobStream = new ObjectStream<BlobItem>(new BlobItem(this.Blob), true))
                        using (ZipFile zip = ZipFile.Read(blobStream))
                        {
                            if (zip != null)
                            {
                                // The entry is matched by exact, culture-sensitive equality
                                // between its file name and the item's prefix.
                                ZipEntry entry = zip.Entries.FirstOrDefault(x => string.Equals(x.FileName, zipInfo.Prefix, StringComparison.CurrentCulture));
                                if (entry != null)
                                {
                                    entry.Extract(stream);
                                }
                            }
                        }
                    }
                }

                // Extraction has already run synchronously, so the returned task is already
                // complete.
                return Task.WhenAll();
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
            }
        }
    }
}
