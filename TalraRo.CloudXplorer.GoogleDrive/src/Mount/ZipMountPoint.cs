/*
 * Exposes a zip archive stored as a Google Drive file as a read-only folder tree. The archive is
 * opened lazily, once, through a stream over the drive file. Listing and entry lookup share it
 * under one lock. The first lookup builds a name-to-entry dictionary, which then answers
 * ZipMountInfo's size and date queries. Listing turns the flat entry names into folder and file
 * items one level below a prefix, or into every matching entry when flattening. Downloads open the
 * archive separately and extract one entry into the caller's stream, and failures are rethrown as
 * ApplicationException carrying a cannot-read-zip message.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using TalraRo.CloudXplorer.Common.Mount;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleDrive.Helpers;
    using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
    using Ionic.Zip;
    using File = TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File;

    [Serializable]
    public class ZipMountPoint : MountPoint, ISerializable
    {
        /// <summary>
        /// Guards creation of m_zip and every read of its entries and of m_entryCache.
        /// </summary>
        object m_lockObj = new object();

        /// <summary>
        /// Volatile so the unlocked null check in Initialize sees an archive published by another
        /// thread.
        /// </summary>
        volatile ZipFile m_zip;

        /// <summary>
        /// Built on the first FindEntry call, with full entry names as keys compared by current
        /// culture. Duplicate names make ToDictionary throw, which surfaces as
        /// ApplicationException.
        /// </summary>
        Dictionary<string, ZipEntry> m_entryCache;

        public ZipMountPoint(File file)
            : base(file)
        {
        }

        protected ZipMountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override bool CanExtract
        {
            get
            {
                return true;
            }
        }

        public override bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Double-checked opening: the outer check skips the lock once the archive exists, and the
        /// inner check stops a second thread from reading it again.
        /// </summary>
        void Initialize()
        {
            if (m_zip == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        if (m_zip == null)
                        {
                            m_zip = ZipFile.Read(new ObjectStream<FileItem>(new FileItem(File), true));
                        }
                    }
                    catch (Exception ex)
                    {
                        // Uses the inner exception's message when one exists, otherwise the outer
                        // one.
                        throw new ApplicationException(string.Format(Properties.Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                    }
                }
            }
        }

        #region IMountPoint

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            var chars = new[]
            {
                System.IO.Path.DirectorySeparatorChar,
                System.IO.Path.AltDirectorySeparatorChar
            };

            lock (m_lockObj)
            {
                try
                {
                    var items = m_zip.Entries.AsEnumerable();

                    if (!string.IsNullOrEmpty(prefix))
                    {
                        // Keeps only entries strictly longer than the prefix, so the folder entry
                        // equal to the prefix is not listed as its own child. With prefix "docs/",
                        // "docs/a.txt" is kept and "docs/" is dropped.
                        items = items.Where(x => x.FileName.Length > prefix.Length && x.FileName.StartsWith(prefix, StringComparison.CurrentCulture));
                    }

                    IEnumerable<ZipMountInfo> infos;

                    if (!behavior.HasFlag(ListBehavior.FlattenHierarchy))
                    {
                        infos = items
                            .Select(x =>
                            {
                                // Finds the first separator after the prefix. With prefix "docs/",
                                // "docs/a.txt" has none and stays a file; "docs/sub/" has one only
                                // at its last character and stays itself; "docs/sub/b.txt" has one
                                // at index 8 and becomes folder "docs/sub/". Folders are therefore
                                // produced even when the archive has no directory entries.
                                var prefixLength = string.IsNullOrEmpty(prefix) ? 0 : prefix.Length;
                                var index = x.FileName.IndexOfAny(chars, prefixLength);

                                if (index < 0 || index == x.FileName.Length - 1)
                                {
                                    return new ZipMountInfo(this, x.IsDirectory, x.FileName);
                                }

                                var directory = x.FileName.Substring(0, index + 1);

                                return new ZipMountInfo(this, true, directory);
                            })
                            .GroupBy(x => x.Name, StringComparer.CurrentCulture)
                            .Select(x => x.First());
                    }
                    else
                    {
                        // Flattened listings return every matching entry at any depth and create
                        // no folder items.
                        infos = items.Select(x => new ZipMountInfo(this, x.IsDirectory, x.FileName));
                    }

                    // When neither Folders nor Files is set, both filters apply and the result is
                    // empty.
                    if (!(behavior.HasFlag(ListBehavior.Folders)))
                    {
                        infos = infos.Where(x => !x.IsDirectory);
                    }

                    if (!(behavior.HasFlag(ListBehavior.Files)))
                    {
                        infos = infos.Where(x => x.IsDirectory);
                    }

                    // ToList runs the deferred query while the lock is held; a lazy sequence would
                    // enumerate m_zip after the lock is released.
                    return Task.FromResult(infos.Select(x =>
                    {
                        if (x.IsDirectory)
                        {
                            return (ICloudItem)new MountFolderItem(this, x);
                        }

                        return new MountBlobItem(this, x);
                    }).ToList().AsEnumerable());
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Properties.Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        public override ICloudItem GetParent(ICloudItem item)
        {
            var info = (ZipMountInfo)((IMountItem)item).MountInfo;

            var chars = new[] { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };

            var prefix = info.Prefix;
            // Trailing separators are trimmed before the search, so "docs/sub/" gives index 4 and
            // parent "docs/". A top-level name has no separator, and a name starting with a
            // separator gives index 0; both fall through to the mount point itself.
            var index = prefix.TrimEnd(chars).LastIndexOfAny(chars);

            if (index > 0)
            {
                var directory = prefix.Substring(0, index + 1);

                return new MountFolderItem(this, new ZipMountInfo(this, true, directory));
            }

            return this;
        }

        /// <summary>
        /// Returns null when the name is absent or its directory flag differs from the one
        /// requested.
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

                    ZipEntry ret;

                    if (m_entryCache.TryGetValue(prefix, out ret) && ret.IsDirectory == isDirectory)
                    {
                        return ret;
                    }
                    else
                    {
                        return null;
                    }
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(string.Format(Properties.Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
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

                    if (!zipInfo.IsDirectory)
                    {
                        // Opens a separate archive read on a fresh stream, so extraction neither
                        // uses m_zip nor takes the lock. Both are disposed after the entry is
                        // written.
                        using (var zipStream = new ObjectStream<FileItem>(new FileItem(File), true))
                        using (var zip = ZipFile.Read(zipStream))
                        if (zip != null)
                        {
                            // Searches linearly by name because this ZipFile is not the one the
                            // cache was built from.
                            var entry = zip.Entries.FirstOrDefault(x => string.Equals(x.FileName, zipInfo.Prefix, StringComparison.CurrentCulture));

                            if (entry != null)
                            {
                                // Extraction runs synchronously inside this call. Folders and
                                // missing entries leave the stream untouched.
                                entry.Extract(stream);
                            }
                        }
                    }
                }

                // WhenAll with no tasks returns an already completed task.
                return Task.WhenAll();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(string.Format(Properties.Error.CannotReadZip, ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
            }
        }

        #endregion
    }
}
