/*
 * Presents an ISO 9660 image stored as a cloud file as a read-only folder tree, using the
 * DiscUtils CDReader. Initialize opens a single reader lazily, and ListAsync and FindEntry share
 * it under m_lockObj. ListAsync wraps each path the reader returns in an IsoMountInfo held by a
 * MountFolderItem or MountBlobItem; those infos later call back into FindEntry for their metadata.
 * DownloadAsync opens its own reader for each file it copies. Reader errors are rethrown as
 * ApplicationException with the CannotReadIso message.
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
using TalraRo.CloudXplorer.GoogleDrive.Properties;
using DiscUtils;
using DiscUtils.Iso9660;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Serializable]
    public class IsoMountPoint : MountPoint, ISerializable
    {
        /// <summary>
        /// The shared reader is volatile so the unlocked null check in Initialize sees it fully
        /// published; it is null after deserialization until its next use.
        /// </summary>
        private volatile CDReader m_reader;
        private object m_lockObj = new object();
        
        public IsoMountPoint(Infrastructure.File file) : base(file)
        {
        }

        protected IsoMountPoint(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override bool CanExtract { get { return true; } }

        public override bool IsReadOnly { get { return true; } }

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
                            // The second CDReader argument tells DiscUtils to use Joliet names
                            // when the image provides them.
                            m_reader = new CDReader(new Common.Storage.ObjectStream<FileItem>(new FileItem(File), true), true);
                        }
                    }
                    catch (Exception e)
                    {
                        throw new ApplicationException(string.Format(Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                    }
                }
            }
        }

        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            // FlattenHierarchy switches both queries to a recursive search of everything below
            // prefix.
            var searchOption = behavior.HasFlag(ListBehavior.FlattenHierarchy) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly;
            lock (m_lockObj)
            {
                try
                {
                    // Folders are added before files, and the list is filled completely inside the
                    // lock, so no reader call runs after the lock is released.
                    var items = new List<ICloudItem>();
                    if (behavior.HasFlag(ListBehavior.Folders))
                    {
                        var directories = m_reader.GetDirectories(prefix, "*.*", searchOption);
                        items.AddRange(directories.Select(x => new MountFolderItem(this, new IsoMountInfo(this, true, x))));
                    }
                    if (behavior.HasFlag(ListBehavior.Files))
                    {
                        var files = m_reader.GetFiles(prefix, "*.*", searchOption);
                        items.AddRange(files.Select(x => new MountBlobItem(this, new IsoMountInfo(this, false, x))));
                    }

                    return Task.FromResult(items.AsEnumerable());
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                }
            }
        }

        public override ICloudItem GetParent(ICloudItem item)
        {
            var mountInfo = (IsoMountInfo)((IMountItem)item).MountInfo;
            var sep = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            // Unlike the CAB mount point, the parent prefix is cut before the separator, so it
            // carries no trailing separator. Example: "a\b\c.txt" gives index 3 and parent "a\b";
            // "a\b" gives "a". A name like "a", with no separator, maps to the mount point.
            var index = mountInfo.Prefix.TrimEnd(sep).LastIndexOfAny(sep);
            if (index > 0)
            {
                var prefix = mountInfo.Prefix.Substring(0, index);
                return new MountFolderItem(this, new IsoMountInfo(this, true, prefix));
            }
            else
            {
                return this;
            }
        }

        public DiscFileSystemInfo FindEntry(bool isDirectory, string prefix)
        {
            Initialize();
            lock (m_lockObj)
            {
                try
                {
                    // The folder flag selects the directory or the file lookup; an entry that does
                    // not exist on the image yields null.
                    var entry = !isDirectory ? (DiscFileSystemInfo)m_reader.GetFileInfo(prefix) : (DiscFileSystemInfo)m_reader.GetDirectoryInfo(prefix);
                    return entry != null && entry.Exists ? entry : null;
                }
                catch (Exception e)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
                }
            }
        }

        public override async Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                // Only blob items are copied; any other item completes without writing anything.
                if (item is MountBlobItem)
                {
                    var blobItem = (MountBlobItem)item;
                    var mountInfo = (IsoMountInfo)blobItem.MountInfo;

                    // Each download gets a fresh reader, disposed at the end, so the copy neither
                    // uses m_reader nor takes m_lockObj.
                    using (var reader = new CDReader(new Common.Storage.ObjectStream<FileItem>(new FileItem(File), true), true))
                    using (var entryStream = reader.OpenFile(mountInfo.Prefix, FileMode.Open, FileAccess.Read))
                    {
                        if (entryStream != null)
                        {
                            await entryStream.CopyToAsync(stream);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Because the method is async, this wrapped exception reaches the caller as a
                // faulted task; it covers failures to open the image or the file and failures
                // during the copy.
                throw new ApplicationException(string.Format(Error.CannotReadIso, ExceptionHelper.GetExceptionMessage(e.InnerException ?? e)));
            }
        }
    }
}
