/*
 * Describes one file or folder path inside a mounted ISO image and fetches its size and time
 * lazily. It asks its mount point's FindEntry for the entry on first need and caches the results
 * in fields. Only the path, the folder flag and the mount point are serialized. The other fields
 * start empty after deserialization and are filled again on demand. Equality requires the same
 * mount point, path and folder flag.
 */
using DiscUtils;
using TalraRo.CloudXplorer.Common.Mount;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    [Serializable()]
    public class IsoMountInfo : MountInfo, IEquatable<IsoMountInfo>, ISerializable
    {
        private string m_prefix;
        private bool m_isDirectory;
        /// <summary>
        /// Entry resolved by Initialize. It stays null while FindEntry finds nothing, so later
        /// property reads query the mount point again.
        /// </summary>
        private DiscFileSystemInfo m_isoEntry;
        private DateTime? m_lastModifiedUtc;
        private long? m_size;
        private long? m_storedSize;
        private IsoMountPoint m_mountPoint;

        public IsoMountInfo(IsoMountPoint mountPoint, bool isDirectory, string prefix)
        {
            if (mountPoint == null)
            {
                throw new ArgumentNullException("mountPoint");
            }

            m_prefix = prefix;
            m_isDirectory = isDirectory;
            m_mountPoint = mountPoint;
        }

        protected IsoMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (IsoMountPoint)info.GetValue("MountPoint", typeof(IsoMountPoint));
        }

        private void Initialize()
        {
            if (m_isoEntry == null)
            {
                m_isoEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
            }
        }

        public IMountPoint MountPoint
        {
            get { return m_mountPoint; }
        }

        public bool IsDirectory
        {
            get { return m_isDirectory; }
        }

        public override string Prefix
        {
            get { return m_prefix; }
        }

        public override string Path
        {
            get { return m_prefix; }
        }

        /// <summary>
        /// Folders never get a size. A file keeps null if its entry is missing or is not a
        /// DiscFileInfo.
        /// </summary>
        public override long? Size
        {
            get
            {
                if (!IsDirectory && m_size == null)
                {
                    Initialize();
                    if (m_isoEntry != null && m_isoEntry is DiscFileInfo)
                    {
                        m_size = ((DiscFileInfo)m_isoEntry).Length;
                    }
                }

                return m_size;
            }
        }

        /// <summary>
        /// Filled from the same Length as Size, so both report the same figure for a file.
        /// </summary>
        public override long? StoredSize
        {
            get 
            {
                if (!IsDirectory && m_storedSize == null)
                {
                    Initialize();
                    if (m_isoEntry != null && m_isoEntry is DiscFileInfo)
                    {
                        m_storedSize = ((DiscFileInfo)m_isoEntry).Length;
                    }
                }

                return m_storedSize;
            }
        }

        /// <summary>
        /// Trailing separators are trimmed first so folder paths still yield their last segment.
        /// "a/b/" gives "b".
        /// </summary>
        public override string Name
        {
            get { return System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar)); }
        }

        public override string Type
        {
            get { return null; }
        }

        /// <summary>
        /// Left null for folders. For files, it is filled from the entry's write time once the
        /// entry is found.
        /// </summary>
        public override DateTime? LastModifiedUtc
        {
            get
            {
                if (!IsDirectory && m_lastModifiedUtc == null)
                {
                    Initialize();
                    if (m_isoEntry != null)
                    {
                        m_lastModifiedUtc = m_isoEntry.LastWriteTimeUtc;
                    }
                }

                return m_lastModifiedUtc;
            }
        }

        /// <summary>
        /// Hashes the prefix only. Instances that are equal share a prefix, so they also share a
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is IsoMountInfo)
            {
                return this.Equals((IsoMountInfo)obj);
            }
            else
            {
                return base.Equals(obj);
            }
        }

        public bool Equals(IsoMountInfo other)
        {
            return this.MountPoint.Equals(other.MountPoint) && string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) && IsDirectory == other.IsDirectory;
        }

        /// <summary>
        /// Writes the same three keys the protected constructor reads back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", MountPoint);
        }
    }
}
