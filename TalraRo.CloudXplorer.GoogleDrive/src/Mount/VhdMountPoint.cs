/*
 * Opens a VHD file from Google Drive with DiscUtils and exposes its volumes, folders and files as
 * read-only cloud items. The disk is read once, lazily and under a lock, into a list of opened
 * file systems that every listing and entry lookup shares. Items carry a prefix of the form
 * volume|index|label|path, which GetPrefix builds and MapToFileSystemEntry splits back into a file
 * system and an inner path. Failures while reading the disk are rethrown as ApplicationException
 * with the CannotReadVhd message. Downloads open their own disk instead of the shared list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using DiscUtils.Vhd;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using Disk = DiscUtils.Vhd.Disk;
using File = TalraRo.CloudXplorer.GoogleDrive.Infrastructure.File;
using TalraRo.CloudXplorer.GoogleDrive.Properties;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Serializable]
    public class VhdMountPoint : MountPoint, ISerializable
    {
        /// <summary>
        /// Separator between prefix parts; paths inside a file system keep their own directory
        /// separators.
        /// </summary>
        internal const string SEP = "|";
        /// <summary>
        /// Number of leading prefix parts that identify the file system: volume identity,
        /// file-system index and label.
        /// </summary>
        internal const int SYSTEM_PREFIX_COUNT = 3;

        /// <summary>
        /// The FAT and NTFS readers come in their own packages, which DiscUtils finds only once registered.
        /// </summary>
        static VhdMountPoint()
        {
            DiscUtils.Setup.SetupHelper.RegisterAssembly(typeof(DiscUtils.Fat.FatFileSystem).Assembly);
            DiscUtils.Setup.SetupHelper.RegisterAssembly(typeof(DiscUtils.Ntfs.NtfsFileSystem).Assembly);
        }

        public VhdMountPoint(File file) : base(file)
        {
        }

        protected VhdMountPoint(SerializationInfo info, StreamingContext context)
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
        /// Pairs an opened file system with its volume and its position among the file systems
        /// detected on that volume.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible", Justification = "Model class.")]
        private class DiscFileSystemEntry
        {
            public int Index { get; set; }
            public DiscUtils.LogicalVolumeInfo VolumeInfo { get; set; }
            public DiscUtils.DiscFileSystem FileSystem { get; set; }
        }

        /// <summary>
        /// Null until Initialize runs; volatile so the check outside the lock sees an array
        /// published by another thread.
        /// </summary>
        private volatile DiscFileSystemEntry[] m_fileSystemEntries;
        private object m_lock = new object();

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once loaded, the inner check
        /// stops a second thread from reading the disk again.
        /// </summary>
        private void Initialize()
        {
            if (m_fileSystemEntries == null)
            {
                lock (m_lock)
                {
                    try
                    {
                        if (m_fileSystemEntries == null)
                        {
                            // Ownership.None tells DiscUtils not to dispose the wrapping stream
                            // along with the disk.
                            var disk = new Disk(new ObjectStream<FileItem>(new FileItem(File), false), DiscUtils.Streams.Ownership.None);
                            m_fileSystemEntries = GetFileSystemEntries(disk);
                        }
                    }
                    catch (Exception x)
                    {
                        // On failure the array stays null, so the next call tries to read the disk
                        // again.
                        throw new ApplicationException(string.Format(Error.CannotReadVhd, (x.InnerException ?? x).GetExceptionMessage()));
                    }
                }
            }
        }

        /// <summary>
        /// Every detected file system of every logical volume is opened; ones whose Open returns
        /// null are left out.
        /// </summary>
        private static DiscFileSystemEntry[] GetFileSystemEntries(DiscUtils.VirtualDisk disk)
        {
            var volMgr = new DiscUtils.VolumeManager(disk);

            return volMgr.GetLogicalVolumes().SelectMany(x =>
            {
                var list = new List<DiscFileSystemEntry>();
                DiscUtils.FileSystemInfo[] fsInfos = DiscUtils.FileSystemManager.DetectFileSystems(x).ToArray();
                for(int index = 0; index < fsInfos.Length; ++index)
                {
                    var fs = fsInfos[index].Open(x);
                    if(fs != null)
                    {
                        // Index is the position in the detected list, counted before null results
                        // are dropped, so it matches the number stored in the prefix.
                        list.Add(new DiscFileSystemEntry { Index = index, VolumeInfo = x, FileSystem = fs });
                    }
                }

                return list;

            }).ToArray();
        }

        /// <summary>
        /// Returns null, with path null, when the prefix has fewer than three parts or no file
        /// system matches its volume and index.
        /// </summary>
        private static DiscFileSystemEntry MapToFileSystemEntry(DiscFileSystemEntry[] fileSystemEntries, string prefix, out string path)
        {
            var split = prefix.Split("|".ToCharArray());
            if(split.Length >= SYSTEM_PREFIX_COUNT)
            {
                int fileSystemId;
                var volumeId = split[0];

                // An empty or non-numeric index part selects file system 0; the label part is not
                // used for the lookup.
                if(string.IsNullOrEmpty(split[1]) || !int.TryParse(split[1], out fileSystemId))
                {
                    fileSystemId = 0;
                }

                // Later parts are joined back, so a path that itself holds "|" survives:
                // "V1|0|DATA|a|b" gives path "a|b".
                path = string.Join("|", split.Skip(SYSTEM_PREFIX_COUNT));

                return fileSystemEntries
                    .Where(x => string.Equals(x.VolumeInfo.Identity, volumeId, StringComparison.Ordinal) && 
                        x.Index == fileSystemId)
                    .FirstOrDefault();
            }
            else
            {
                path = null;
                return null;
            }
        }

        /// <summary>
        /// For example, volume "V1", index 0, label "DATA" and path "docs\a.txt" give
        /// "V1|0|DATA|docs\a.txt"; a null label becomes an empty part.
        /// </summary>
        private static string GetPrefix(DiscFileSystemEntry fileSystemEntry, string path)
        {
            var s = string.Join(SEP, fileSystemEntry.VolumeInfo.Identity, fileSystemEntry.Index.ToString(), 
                fileSystemEntry.FileSystem.VolumeLabel ?? string.Empty);
            if(!string.IsNullOrEmpty(path))
            {
                s += SEP + path;
            }

            return s;
        }

        /// <summary>
        /// An empty prefix lists volumes; any other prefix lists the folders and files under that
        /// location.
        /// </summary>
        public override Task<IEnumerable<ICloudItem>> ListAsync(string prefix, ListBehavior behavior, CancellationToken token)
        {
            Initialize();

            lock(m_lock)
            {
                try
                {
                    if (string.IsNullOrEmpty(prefix))
                    {
                        var items = m_fileSystemEntries
                            .Select(x => 
                            {
                                var p = GetPrefix(x, string.Empty);
                                return new MountVolumeItem(this,
                                    new VhdMountInfo(this, true, p),
                                    string.IsNullOrEmpty(x.FileSystem.VolumeLabel) ? x.VolumeInfo.Identity : x.FileSystem.VolumeLabel);
                            }).ToArray();

                        // Several volumes are shown as volume items for the user to pick from.
                        if (items.Length > 1)
                        {
                            return Task.FromResult(items.Cast<ICloudItem>());
                        }

                        if (items.Length > 0)
                        {
                            // With exactly one volume the volume level is skipped and its root is
                            // listed directly; the nested lock is re-entered by the same thread.
                            return ListAsync(items[0].MountInfo.Prefix, behavior, token);
                        }

                        return Task.FromResult(Enumerable.Empty<ICloudItem>());
                    }
                    else
                    {
                        string path;
                        var entry = MapToFileSystemEntry(m_fileSystemEntries, prefix, out path);
                        if (entry != null)
                        {
                            var chars = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                            // FlattenHierarchy switches to a recursive search, returning every
                            // folder and file below the path.
                            var option = (behavior.HasFlag(ListBehavior.FlattenHierarchy) ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly);
                            var items = new List<ICloudItem>();

                            if (behavior.HasFlag(ListBehavior.Folders))
                            {
                                var folders = entry.FileSystem.GetDirectories(path ?? string.Empty, "*.*", option);
                                items.AddRange(folders
                                    .Select(x =>
                                    {
                                        // DiscUtils returns paths with a leading separator, which
                                        // is trimmed so that GetParent and Path see relative
                                        // paths.
                                        var p = GetPrefix(entry, x.TrimStart(chars));
                                        return new MountFolderItem(this, new VhdMountInfo(this, true, p));
                                    }));                                
                            }

                            if (behavior.HasFlag(ListBehavior.Files))
                            {
                                var files = entry.FileSystem.GetFiles(path ?? string.Empty, "*.*", option);
                                items.AddRange(files
                                    .Select(x =>
                                    {
                                        var p = GetPrefix(entry, x.TrimStart(chars));
                                        // Files become MountBlobItem entries whose mount info is
                                        // marked as not a directory.
                                        return new MountBlobItem(this, new VhdMountInfo(this, false, p));
                                    }));
                            }

                            return Task.FromResult(items.AsEnumerable());
                        }

                        return Task.FromResult(Enumerable.Empty<ICloudItem>());
                    }
                }
                catch (Exception x)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadVhd, (x.InnerException ?? x).GetExceptionMessage()));
                }
            }
        }

        /// <summary>
        /// The parent is worked out from the prefix text alone, without touching the disk.
        /// </summary>
        public override ICloudItem GetParent(ICloudItem item)
        {
            if (item is MountVolumeItem)
            {
                return this;
            }

            var info = (VhdMountInfo)((IMountItem)item).MountInfo;
            var chars = new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };

            // The last separator after trimming trailing ones marks the parent folder:
            // "V1|0|DATA|docs\a.txt" gives "V1|0|DATA|docs".
            int index = info.Prefix.TrimEnd(chars).LastIndexOfAny(chars);
            if (index > 0)
            {
                var p = info.Prefix.Substring(0, index);

                return new MountFolderItem(this, new VhdMountInfo(this, true, p));
            }

            // At the top of a volume the parent is the mount point when there are no loaded
            // entries or only one volume, matching how ListAsync skips the volume level.
            if (m_fileSystemEntries == null || m_fileSystemEntries.Length <= 1)
            {
                return this;
            }

            var split = info.Prefix.Split("|".ToCharArray());
            var prefix = string.Join("|", split.Take(SYSTEM_PREFIX_COUNT));

            // The third prefix part, the label, is passed as the volume label, which may be empty.
            return new MountVolumeItem(this,
                new VhdMountInfo(this, true, prefix),
                split.Skip(SYSTEM_PREFIX_COUNT - 1).FirstOrDefault() ?? string.Empty);
        }

        /// <summary>
        /// Used by VhdMountInfo to read file length and timestamps; returns null when the prefix
        /// maps to no file system.
        /// </summary>
        public DiscUtils.DiscFileSystemInfo FindEntry(bool isDirectory, string prefix)
        {
            Initialize();

            lock(m_lock)
            {
                try
                {
                    string path;
                    var fileSystemEntry = MapToFileSystemEntry(m_fileSystemEntries, prefix, out path);
                    if (fileSystemEntry != null)
                    {
                        if(!isDirectory)
                        {
                            return fileSystemEntry.FileSystem.GetFileInfo(path);
                        }
                        else
                        {
                            return fileSystemEntry.FileSystem.GetDirectoryInfo(path);
                        }
                    }
                    return null;
                }
                catch (Exception x)
                {
                    throw new ApplicationException(string.Format(Error.CannotReadVhd, (x.InnerException ?? x).GetExceptionMessage()));
                }
            }
        }

        /// <summary>
        /// Only MountBlobItem content is copied; for other items or unmatched prefixes the task
        /// completes without writing.
        /// </summary>
        public override async Task DownloadAsync(IMountItem item, Stream stream)
        {
            try
            {
                if (item is MountBlobItem)
                {
                    var info = (VhdMountInfo)((MountBlobItem)item).MountInfo;

                    string innerPrefix;
                    // A separate disk and file-system list are built here, so the copy does not
                    // use the shared entries or hold m_lock.
                    var fileSystemEntries = GetFileSystemEntries(
                        new Disk(new ObjectStream<FileItem>(new FileItem(File), false), DiscUtils.Streams.Ownership.None));

                    var fileSystemEntry = MapToFileSystemEntry(fileSystemEntries, info.Prefix, out innerPrefix);
                    if (fileSystemEntry != null)
                    {
                        using(var sourceStream = fileSystemEntry.FileSystem.OpenFile(innerPrefix, FileMode.Open, FileAccess.Read))
                        {
                            if (sourceStream != null)
                            {
                                await sourceStream.CopyToAsync(stream);
                                return;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                throw new ApplicationException(string.Format(Error.CannotReadVhd, (x.InnerException ?? x).GetExceptionMessage()));
            }
        }
    }
}
