/*
 * Exposes the files inside a CAB archive stored in a blob as a read-only mounted folder tree. The
 * archive is opened lazily from a stream over the blob and kept in a shared field. Listing, parent
 * lookup and entry lookup all read that shared archive under one lock object. Each item carries a
 * CabMountInfo that names its path inside the archive, and FindEntry resolves that path to an
 * archive entry through a name-keyed cache built on first use. Failures in these paths are
 * rethrown as ApplicationException with the CannotReadCab message.
 */
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Mount.Cab;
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
    public class CabMountPoint : MountPoint, ISerializable
    {
        /// <summary>
        /// Archive opened on first use by Initialize. It is volatile so the unlocked null check in
        /// Initialize sees a fully assigned value written by another thread.
        /// </summary>
        private volatile CabArchive m_cab;
        /// <summary>
        /// Lookup of entries by exact FileName, built on the first FindEntry call and then reused.
        /// </summary>
        private Dictionary<string, CabEntry> m_entryCache;
        private object m_lockObj = new object();

        public CabMountPoint(Blob blob)
            : base(blob)
        {

        }

        protected CabMountPoint(SerializationInfo info, StreamingContext context)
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
        /// Uses double-checked locking, so only one thread builds the archive and later calls skip
        /// the lock. If opening fails, the field stays null and the next call tries again. The
        /// message comes from the inner exception when there is one.
        /// </summary>
        private void Initialize()
        {
            if (m_cab == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        if (m_cab == null)
                        {
                            m_cab = new CabArchive(new ObjectStream<BlobItem>(new BlobItem(Blob), true));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new ApplicationException(string.Format(Properties.Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            char[] seps = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

            // The whole query is built and materialized under the lock, so the archive's entries
            // are read only while the lock is held.
            lock (m_lockObj)
            {
                try
                {
                    IEnumerable<CabEntry> list = m_cab.Entries.AsEnumerable();

                    if (!string.IsNullOrEmpty(prefix))
                    {
                        // The length test drops an entry whose name equals the prefix exactly, so
                        // a folder never lists itself.
                        list = list.Where(x => x.FileName.Length > prefix.Length && x.FileName.StartsWith(prefix, StringComparison.CurrentCulture));
                    }

                    IEnumerable<CabMountInfo> mountInfos;
                    // Without flattening, each entry maps to its first path segment after the
                    // prefix. Example: with prefix "docs/", "docs/a.txt" has no separator after
                    // index 5 and becomes a file. "docs/sub/b.txt" finds '/' at 8 and becomes
                    // folder "docs/sub/".
                    if (!behavior.HasFlag(ListBehavior.FlattenHierarchy))
                    {
                        mountInfos = list.Select(x =>
                        {
                            int searchStart = string.IsNullOrEmpty(prefix) ? 0 : prefix.Length;

                            int index = x.FileName.IndexOfAny(seps, searchStart);
                            // A separator that is the last character does not start a subfolder,
                            // so that entry is kept under its full name as a non-folder item.
                            if (index >= 0 && index != x.FileName.Length - 1)
                            {
                                string subPrefix = x.FileName.Substring(0, index + 1);
                                return new CabMountInfo(this, true, subPrefix);
                            }
                            else
                            {
                                return new CabMountInfo(this, false, x.FileName);
                            }
                        }).GroupBy(x => x.Name, StringComparer.CurrentCulture).Select(x => x.First());
                    }
                    else
                    {
                        mountInfos = list.Select(x => new CabMountInfo(this, false, x.FileName));
                    }

                    // The Files and Folders flags each remove the other kind, so with neither flag
                    // set the result is empty.
                    if (!behavior.HasFlag(ListBehavior.Files))
                    {
                        mountInfos = mountInfos.Where(x => x.IsDirectory);
                    }

                    if (!behavior.HasFlag(ListBehavior.Folders))
                    {
                        mountInfos = mountInfos.Where(x => !x.IsDirectory);
                    }

                    // ToList runs the lazy query here, inside the lock and the try. Enumeration
                    // errors are therefore wrapped rather than raised later in the caller.
                    return Task.FromResult(mountInfos.Select<CabMountInfo, ICloudItem>(x =>
                    {
                        if (x.IsDirectory)
                        {
                            return new MountFolderItem(this, x);
                        }
                        else
                        {
                            return new MountBlobItem(this, x);
                        }
                    }).ToList().AsEnumerable());
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Properties.Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        /// <summary>
        /// Cuts the prefix back to its previous separator and keeps that separator. "a/b/c.txt"
        /// gives folder "a/b/", and "a/b/" gives "a/". With no separator, or one only at index 0,
        /// the mount point itself is the parent.
        /// </summary>
        public override ICloudItem GetParent(ICloudItem item)
        {
            CabMountInfo mountInfo = (CabMountInfo)((IMountItem)item).MountInfo;

            char[] sep = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            int index = mountInfo.Prefix.TrimEnd(sep).LastIndexOfAny(sep);

            if (index > 0)
            {
                string prefix = mountInfo.Prefix.Substring(0, index + 1);
                return new MountFolderItem(this, new CabMountInfo(this, true, prefix));
            }
            else
            {
                return this;
            }
        }

        /// <summary>
        /// Looks up by exact file name. isDirectory does not affect the lookup. Returns null when
        /// no entry matches.
        /// </summary>
        public CabEntry FindEntry(bool isDirectory, string prefix)
        {
            Initialize();

            lock (m_lockObj)
            {
                try
                {
                    if (m_entryCache == null)
                    {
                        // ToDictionary throws on duplicate file names. That error is caught below
                        // and wrapped like any other read failure.
                        m_entryCache = m_cab.Entries.ToDictionary(x => x.FileName, x => x, StringComparer.CurrentCulture);
                    }

                    CabEntry entry;
                    if (m_entryCache.TryGetValue(prefix, out entry))
                    {
                        return entry;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Properties.Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        /// <summary>
        /// Only file items are extracted. Each call opens its own archive over the blob, so it does
        /// not share the lock or the cached archive. The work runs synchronously, and a completed
        /// task is returned.
        /// </summary>
        public override Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    CabMountInfo info = (CabMountInfo)((MountBlobItem)item).MountInfo;

                    if (!info.IsDirectory)
                    {
                        CabArchive cab = new CabArchive(new ObjectStream<BlobItem>(new BlobItem (Blob), true));
                        cab.Extract(info.Prefix, stream);
                    }
                }

                return Task.WhenAll();
            }
            catch (Exception ex)
            {
                // This method is not async, so the wrapped exception reaches the caller directly
                // instead of through the returned task.
                throw new ApplicationException(string.Format(Properties.Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
            }
        }
    }
}
