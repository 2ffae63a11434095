/*
 * Exposes a zip file stored in Azure Files as a read-only folder tree whose files can be
 * extracted. The archive is read on first need and kept in m_zip. Listing and entry lookups share
 * that single ZipFile, so they both hold m_lockObj. ListAsync turns entry names into ZipMountInfo
 * items wrapped as folder or blob items, GetParent moves up one path segment, FindEntry serves
 * ZipMountInfo's lazy metadata through a name-keyed cache, and DownloadAsync reads the archive
 * again separately to extract one entry. Read failures are rethrown as ApplicationException with a
 * CannotReadZip message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Mount;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Threading;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using Ionic.Zip;

namespace TalraRo.CloudXplorer.AzureFiles.Mount
{
    [Serializable]
    public class ZipMountPoint : MountPoint, ISerializable
    {
        #region Fields

        /// <summary>
        /// The opened archive is shared by ListAsync and FindEntry. It is volatile so that the
        /// unlocked null check in Initialize sees a value set by another thread.
        /// </summary>
        private volatile ZipFile m_zip;
        /// <summary>
        /// Maps each entry name to its entry and is built on the first FindEntry call while the
        /// lock is held. Lookups match names exactly and case-sensitively, so "Docs/" and "docs/"
        /// are different keys.
        /// </summary>
        private Dictionary<string, ZipEntry> m_entryCache;
        private object m_lockObj = new object();

        #endregion

        #region Constructor

        public ZipMountPoint(Infrastructure.File file) : base(file)
        { }

        #endregion

        #region ISerializable

        protected ZipMountPoint(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion

        #region Properties

        public override bool CanExtract
        {
            get { return true; }
        }

        public override bool IsReadOnly
        {
            get { return true; }
        }

        #endregion

        #region Methods

        private void Initialize()
        {
            // Only open the zip file as we need it.

            if (m_zip == null)
            {
                lock (m_lockObj)
                {
                    try
                    {
                        // The second null check inside the lock stops two threads that both passed
                        // the outer check from reading the archive twice.
                        if (m_zip == null)
                            m_zip = ZipFile.Read(new ObjectStream<FileItem>(new FileItem(File), true));
                    }
                    catch (Exception ex)
                    {
                        // Uses the inner exception's message when there is one, so the underlying
                        // cause is reported rather than the wrapper.
                        throw new ApplicationException(
                            string.Format(Error.CannotReadZip,
                                          ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix,
            ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            char[] chars = new[] {System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar};

            lock (m_lockObj)
            {
                try
                {
                    var query = m_zip.Entries.AsEnumerable();

                    if (!string.IsNullOrEmpty(prefix))
                    {
                        // Requiring a longer name leaves out the prefix entry itself, so listing
                        // "docs/" does not return the folder being listed.
                        query = query.Where(
                            x => x.FileName.Length > prefix.Length
                                && x.FileName.StartsWith(prefix, StringComparison.CurrentCulture));
                    }

                    IEnumerable<ZipMountInfo> items;

                    if (!behavior.HasFlag(ListBehavior.FlattenHierarchy))
                    {
                        // Several deep entries can cut down to the same child folder. Results are
                        // grouped by Name and the first item of each group is kept, so "docs/a/"
                        // and "docs/a/b.txt" together yield one folder item.
                        items = query.Select(
                            x =>
                                {
                                    int start = string.IsNullOrEmpty(prefix)
                                        ? 0 : prefix.Length;

                                    // Cuts each entry at the first separator after the prefix.
                                    // With prefix "docs/", the entry "docs/a/b.txt" becomes the
                                    // directory item "docs/a/", while "docs/c.txt" stays as it is.
                                    int index = x.FileName.IndexOfAny(chars, start);

                                    // A separator found only at the very end means the entry is
                                    // itself a direct child directory, so it keeps its own flag.
                                    if (index < 0 || index == x.FileName.Length - 1)
                                        return new ZipMountInfo(this, x.IsDirectory, x.FileName);

                                    string path = x.FileName.Substring(0, index + 1);
                                    return new ZipMountInfo(this, true, path);
                                })
                                .GroupBy(x => x.Name, StringComparer.CurrentCulture)
                                .Select(x => x.First());
                    }
                    else
                    {
                        items = query.Select(x => new ZipMountInfo(this, x.IsDirectory, x.FileName));
                    }

                    // When both Files and Folders are set, everything is kept. When only one is
                    // set, the list is filtered to that kind, and when neither is set, nothing is
                    // left.
                    if (!behavior.HasFlag(ListBehavior.Files))
                    {
                        // Only add directories.

                        items = items.Where(x => x.IsDirectory);
                    }

                    if (!behavior.HasFlag(ListBehavior.Folders))
                    {
                        // Only add files.

                        items = items.Where(x => !x.IsDirectory);
                    }

                    var results = items.Select(
                        x => x.IsDirectory
                            ? (ICloudItem)new MountFolderItem(this, x)
                            : new MountBlobItem(this, x)).ToList();

                    // All the work has already run synchronously under the lock, so the returned
                    // task is already completed.
                    return Task.FromResult(results.AsEnumerable());
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(
                        string.Format(Error.CannotReadZip,
                                      ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        public override ICloudItem GetParent(ICloudItem item)
        {
            ZipMountInfo zipInfo = (ZipMountInfo)((IMountItem)item).MountInfo;

            var chars = new[] {System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar};

            // Trailing separators are dropped first so that a directory's own slash is not taken
            // as its parent boundary. For example, "docs/a/" gives index 4 and the parent "docs/".
            int index = zipInfo.Prefix.TrimEnd(chars).LastIndexOfAny(chars);

            if (index > 0)
            {
                string path = zipInfo.Prefix.Substring(0, index + 1);
                return new MountFolderItem(this, new ZipMountInfo(this, true, path));
            }

            // An index of 0 or -1 means a top-level entry, whose parent is the mount point itself.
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
                        // Cache all the entries the first time someone needs them.

                        m_entryCache =
                            m_zip.Entries.ToDictionary(x => x.FileName, x => x, StringComparer.CurrentCulture);
                    }

                    ZipEntry value;

                    if (m_entryCache.TryGetValue(prefix, out value))
                    {
                        // An entry that matches the name but has the other directory flag counts
                        // as not found.
                        if (value.IsDirectory == isDirectory)
                            return value;
                    }

                    return null;
                }
                catch (Exception ex)
                {
                    throw new ApplicationException(
                        string.Format(Error.CannotReadZip,
                                      ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
                }
            }
        }

        public override Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    ZipMountInfo zipInfo = (ZipMountInfo)((MountBlobItem)item).MountInfo;

                    // Opens a fresh stream and ZipFile for each download and disposes them
                    // afterwards, so extraction runs outside m_lockObj and does not block listing.
                    if (!zipInfo.IsDirectory)
                    {
                        // Now open a new zip file instance so we don't have to lock when downloading.

                        using (var zipStream = new ObjectStream<FileItem>(new FileItem(File), true))
                        using (var zip = ZipFile.Read(zipStream))
                        {
                            if (zip != null)
                            {
                                var zipEntry = zip.Entries.FirstOrDefault(
                                        x => string.Equals(x.FileName, zipInfo.Prefix, StringComparison.CurrentCulture));

                                if (zipEntry != null)
                                    zipEntry.Extract(stream);
                            }
                        }
                    }
                }

                // Task.WhenAll with no tasks returns a task that is already completed, because
                // extraction has finished synchronously by this point.
                return Task.WhenAll();
            }
            catch (Exception ex)
            {
                throw new ApplicationException(
                    string.Format(Error.CannotReadZip,
                                  ExceptionHelper.GetExceptionMessage(ex.InnerException ?? ex)));
            }
        }

        #endregion
    }
}
