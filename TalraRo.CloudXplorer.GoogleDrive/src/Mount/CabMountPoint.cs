/*
 * Exposes a cabinet archive stored as a cloud file as a read-only folder tree of mount items.
 * Initialize opens the archive lazily into m_cab. ListAsync and GetParent build MountFolderItem
 * and MountBlobItem objects whose CabMountInfo points back to this mount point. FindEntry resolves
 * an entry name to its CabEntry through a dictionary built once. Reads of the shared archive and
 * cache run under m_lockObj, while DownloadAsync opens its own archive instance for each
 * extraction. Errors are rethrown as ApplicationException carrying the CannotReadCab message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.Mount.Cab;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Serializable]
    public class CabMountPoint : MountPoint, ISerializable
    {
        /// <summary>
        /// Opened on first use by Initialize and volatile so the unlocked null check there sees a
        /// fully published archive; the deserialization constructor leaves it null, so it is
        /// reopened on first use after deserialization.
        /// </summary>
        private volatile CabArchive m_cab;
        /// <summary>
        /// Maps each entry name to its entry; built on the first FindEntry call, then reused, and
        /// guarded by m_lockObj.
        /// </summary>
        private Dictionary<string, CabEntry> m_entryCache;
        private object m_lockObj = new object();

        public CabMountPoint(Infrastructure.File file) : base(file)
        {
        }

        protected CabMountPoint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool CanExtract { get { return true; } }

        public override bool IsReadOnly { get { return true; } }

        private void Initialize()
        {
            // Double-checked lock: the outer test skips locking once the archive is open, and the
            // inner test stops two threads that both saw null from opening it twice.
            if (m_cab == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        if (m_cab == null)
                        {
                            m_cab = new CabArchive(new Common.Storage.ObjectStream<FileItem>(new FileItem(File), true));
                        }
                    }
                    catch (Exception e)
                    {
                        // The inner exception's message is preferred when there is one, so the
                        // underlying cause of a wrapped reader error is shown.
                        throw new ApplicationException(string.Format(Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            var sep = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            lock (m_lockObj)
            {
                try
                {
                    var items = m_cab.Entries.AsEnumerable();
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        // Keeps only entries strictly below prefix; an entry whose name equals
                        // prefix is dropped by the length test.
                        items = items.Where(x => x.FileName.Length > prefix.Length && x.FileName.StartsWith(prefix, StringComparison.CurrentCulture));
                    }
                    IEnumerable<CabMountInfo> mountinfo;
                    if (!behavior.HasFlag(ListBehavior.FlattenHierarchy))
                    {
                        // Several entries in one subfolder map to the same folder name, so the
                        // GroupBy that follows keeps only the first of each and each folder is
                        // listed once.
                        mountinfo = items.Select(x =>
                        {
                            var start = string.IsNullOrEmpty(prefix) ? 0 : prefix.Length;
                            // Looks for the first separator after prefix. If there is none, or it
                            // is the last character, the entry is a direct child; otherwise the
                            // name is cut after that separator to stand for the subfolder.
                            // Example: prefix "docs/" with "docs/a.txt" and "docs/sub/b.txt"
                            // yields file "docs/a.txt" and folder "docs/sub/".
                            var index = x.FileName.IndexOfAny(sep, start);
                            if (index < 0 || index == x.FileName.Length - 1)
                            {
                                return new CabMountInfo(this, false, x.FileName);
                            }
                            else
                            {
                                var name = x.FileName.Substring(0, index + 1);
                                return new CabMountInfo(this, true, name);
                            }
                        })
                        .GroupBy(x => x.Name, StringComparer.CurrentCulture).Select(x => x.First());
                    }
                    else
                    {
                        // A flattened listing returns every matching entry as a file item and
                        // synthesises no folder items.
                        mountinfo = items.Select(x => new CabMountInfo(this, false, x.FileName));
                    }
                    // The Folders and Files flags filter independently; with neither flag set the
                    // result is empty.
                    if (!behavior.HasFlag(ListBehavior.Folders))
                    {
                        mountinfo = mountinfo.Where(x => !x.IsDirectory);
                    }
                    if (!behavior.HasFlag(ListBehavior.Files))
                    {
                        mountinfo = mountinfo.Where(x => x.IsDirectory);
                    }

                    // ToList runs the whole lazy query here, while the lock is held and inside the
                    // try, so archive reads and their errors happen now rather than when the
                    // caller enumerates.
                    var result = mountinfo.Select<CabMountInfo, ICloudItem>(x =>
                    {
                        if (x.IsDirectory)
                        {
                            return new MountFolderItem(this, x);
                        }
                        else
                        {
                            return new MountBlobItem(this, x);
                        }
                    })
                    .ToList().AsEnumerable<ICloudItem>();
                    // The work is synchronous, so the result is wrapped in an already completed
                    // task.
                    return Task.FromResult(result);
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                }
            }
        }

        public override ICloudItem GetParent(ICloudItem item)
        {
            // The item must be an IMountItem carrying CabMountInfo; any other item makes these
            // casts throw InvalidCastException.
            var mountInfo = (CabMountInfo)((IMountItem)item).MountInfo;
            var sep = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Trailing separators are trimmed first so that a folder prefix yields its parent
            // rather than itself. Example: for "docs/sub/b.txt" the index is 8 and the parent
            // prefix is "docs/sub/", which keeps its trailing separator to match the folder names
            // ListAsync builds. A name with no separator, or with one only at position 0, maps to
            // the mount point.
            var index = mountInfo.Prefix.TrimEnd(sep).LastIndexOfAny(sep);
            if (index > 0)
            {
                var prefix = mountInfo.Prefix.Substring(0, index + 1);
                return new MountFolderItem(this, new CabMountInfo(this, true, prefix));
            }
            else
            {
                return this;
            }
        }

        public CabEntry FindEntry(bool isDirectory, string prefix)
        {
            Initialize();
            lock (m_lockObj)
            {
                try
                {
                    // Built lazily inside the lock; ToDictionary throws when two entries share a
                    // name, and that surfaces as an ApplicationException.
                    if (m_entryCache == null)
                    {
                        m_entryCache = m_cab.Entries.ToDictionary(x => x.FileName, x => x, StringComparer.CurrentCulture);
                    }

                    CabEntry entry;
                    // The lookup is by exact entry name under current-culture comparison; an
                    // unknown name returns null rather than throwing.
                    if (m_entryCache.TryGetValue(prefix, out entry))
                    {
                        return entry;
                    }

                    return null;
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                }
            }
        }

        public override Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    var blobItem = (MountBlobItem)item;
                    var mountInfo = (CabMountInfo)blobItem.MountInfo;
                    // Folder items and non-blob items are skipped, and stream is left untouched.
                    if (!mountInfo.IsDirectory)
                    {
                        // Extraction uses a separate archive instance rather than m_cab, so it
                        // does not take m_lockObj.
                        var cab = new CabArchive(new Common.Storage.ObjectStream<FileItem>(new FileItem(File), true));
                        cab.Extract(mountInfo.Prefix, stream);
                    }
                }
                // Task.WhenAll with no tasks is an already completed task; the extraction has
                // already finished by this point.
                return Task.WhenAll();
            }
            catch (Exception e)
            {
                throw new ApplicationException(string.Format(Error.CannotReadCab, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
            }
        }
    }
}
