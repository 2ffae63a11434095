/*
 * Describes one file or folder inside an ISO image mounted by IsoMountPoint: its path inside the
 * image, whether it is a folder, and metadata read on demand. Size, StoredSize and LastModifiedUtc
 * call Initialize, which fetches the DiscUtils entry through the mount point's FindEntry, and then
 * cache the value read. Folders report null for all three. Equality and serialization use only the
 * mount point, prefix and folder flag, so the cached entry and metadata are looked up again after
 * deserialization.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using DiscUtils;
using TalraRo.CloudXplorer.Common.Mount;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Serializable]
    public class IsoMountInfo : MountInfo, IEquatable<IsoMountInfo>, ISerializable
    {
        private string m_prefix;
        private bool m_isDirectory;
        /// <summary>
        /// Holds the resolved entry; it stays null while FindEntry finds nothing, so each later
        /// metadata access tries the lookup again.
        /// </summary>
        private DiscFileSystemInfo m_isoEntry;
        private IsoMountPoint m_mountPoint;
        /// <summary>
        /// These nullable caches hold null when a value has not been read yet or could not be read.
        /// </summary>
        private long? m_size;
        private long? m_storedSize;
        private DateTime? m_lastModifiedUtc;

        public IsoMountInfo(IsoMountPoint mountPoint, bool isDirectory, string prefix)
        {
            if (mountPoint == null)
                throw new ArgumentNullException("mountPoint");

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
            // Only a null entry triggers a lookup; once found, the entry is kept for the life of
            // this object.
            if (m_isoEntry == null)
            {
                m_isoEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
            }
        }

        public IMountPoint MountPoint { get { return m_mountPoint; } }

        public bool IsDirectory { get { return m_isDirectory; } }

        public override string Prefix { get { return m_prefix; } }

        /// <summary>
        /// The path is the same string as the prefix, the path used for lookups inside the image.
        /// </summary>
        public override string Path { get { return m_prefix; } }

        public override long? Size
        {
            get
            {
                if (!IsDirectory && !m_size.HasValue)
                {
                    Initialize();
                    // Only file entries carry a length. A missing entry leaves m_size null, so the
                    // next read retries the lookup.
                    if (m_isoEntry != null && m_isoEntry is DiscFileInfo)
                    {
                        m_size = ((DiscFileInfo)m_isoEntry).Length;
                    }
                }
                return m_size;
            }
        }

        public override long? StoredSize
        {
            get
            {
                if (!IsDirectory && !m_storedSize.HasValue)
                {
                    Initialize();
                    if (m_isoEntry != null && m_isoEntry is DiscFileInfo)
                    {
                        // The package holds no allocated length: the stored size is the file length
                        // (DiscUtils 1.0 dropped AllocatedLength).
                        m_storedSize = ((DiscFileInfo)m_isoEntry).Length;
                    }
                }
                return m_storedSize;
            }
        }

        public override string Name
        {
            get
            {
                // Trailing separators are trimmed so that a folder yields its last segment: "a\b\"
                // gives "b".
                return System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
            }
        }

        public override string Type
        {
            get
            {
                return null;
            }
        }

        public override DateTime? LastModifiedUtc
        {
            get
            {
                // Folders never read the timestamp and always report null.
                if (!IsDirectory && !m_lastModifiedUtc.HasValue)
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

        public override int GetHashCode()
        {
            // The hash depends only on Prefix, while Equals also compares the mount point and the
            // folder flag.
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is IsoMountInfo)
            {
                return Equals((IsoMountInfo)obj);
            }
            return base.Equals(obj);
        }

        public bool Equals(IsoMountInfo other)
        {
            // A file and a folder at the same path on the same mount point are not equal, because
            // IsDirectory is part of the comparison.
            return this.MountPoint.Equals(other.MountPoint) && string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) && IsDirectory == other.IsDirectory;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", this.MountPoint);
        }
    }
}
