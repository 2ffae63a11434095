using System;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Mount.Cab;

namespace TalraRo.CloudXplorer.AmazonS3.Mount
{
    /// <summary>
    /// An object that contains information about a single file or directory inside a CAB file.
    /// </summary>
    [Serializable]
    public class CabMountInfo : MountInfo, IEquatable<CabMountInfo>, ISerializable
    {
        /// <summary>
        /// Describes one entry inside a mounted CAB archive. The prefix doubles as both Prefix and
        /// Path.
        /// </summary>
        private String m_prefix;
        private Boolean m_isDirectory;
        private CabEntry m_cabEntry;
        private CabMountPoint m_mountPoint;
        private String m_name;

        /// <summary>
        /// Constructs a new instance of the <see cref="CabMountInfo"/> class.
        /// </summary>
        /// <param name="mountPoint">The mount point.</param>
        /// <param name="isDirectory">True if a directory, false otherwise.</param>
        /// <param name="prefix">The key prefix.</param>
        public CabMountInfo(CabMountPoint mountPoint, Boolean isDirectory, String prefix)
        {
            if (mountPoint == null)
                throw new ArgumentNullException("mountPoint");

            m_prefix = prefix;
            m_isDirectory = isDirectory;
            m_mountPoint = mountPoint;
        }
        /// <summary>
        /// Restores only the prefix, the directory flag and the mount point. The CAB entry and the
        /// cached name are rebuilt lazily on first use.
        /// </summary>
        protected CabMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (CabMountPoint)info.GetValue("MountPoint", typeof(CabMountPoint));
        }

        /// <summary>
        /// Looks up the archive entry once and caches it. If the lookup finds nothing, m_cabEntry
        /// stays null, so a later access looks it up again.
        /// </summary>
        private void Initialize()
        {
            if (m_cabEntry == null)
                m_cabEntry = m_mountPoint.FindEntry(false, m_prefix);
        }

        /// <summary>
        /// Gets the mount point.
        /// </summary>
        public IMountPoint MountPoint
        {
            get { return m_mountPoint; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is a virtual directory.
        /// </summary>
        public Boolean IsDirectory
        {
            get { return m_isDirectory; }
        }

        /// <summary>
        /// Gets the prefix.
        /// </summary>
        public override string Prefix
        {
            get { return m_prefix; }
        }

        /// <summary>
        /// Gets the full path to this mount entry.
        /// </summary>
        public override String Path
        {
            get { return m_prefix; }
        }

        /// <summary>
        /// Gets the size of the file (in bytes).
        /// </summary>
        /// <value>The size (in bytes).</value>
        public override Int64? Size
        {
            get
            {
                // Directories never report a size, and neither does a file whose entry cannot be
                // found. Both return null.
                if (!IsDirectory)
                {
                    Initialize();
                    if (m_cabEntry != null)
                        return m_cabEntry.Length;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the size of the file as stored in the mount point (in bytes).
        /// </summary>
        public override Int64? StoredSize
        {
            get
            {
                // A stored (compressed) size is never reported for CAB entries.
                return null;
            }
        }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        public override String Name
        {
            get
            {
                // Trailing separators are trimmed so that a directory prefix such as "a/b/" yields
                // "b" rather than an empty name. The result is cached after the first call.
                if (m_name == null)
                    m_name = System.IO.Path.GetFileName(Path.TrimEnd(
                        System.IO.Path.AltDirectorySeparatorChar,
                        System.IO.Path.DirectorySeparatorChar));

                return m_name;
            }
        }

        /// <summary>
        /// Gets the type of the file (null for directories).
        /// </summary>
        public override String Type
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the last modified date.
        /// </summary>
        public override DateTime? LastModifiedUtc
        {
            get
            {
                if (!IsDirectory)
                {
                    Initialize();
                    if (m_cabEntry != null)
                        return m_cabEntry.LastModified;
                }
                return null;
            }
        }

        /// <summary>
        /// The hash uses only Prefix, so entries with the same prefix from different mount points,
        /// or differing only in the directory flag, share a hash. That is still consistent with
        /// Equals, which compares more fields.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            // Non-CabMountInfo objects fall back to the base comparison.
            if (obj is CabMountInfo)
                return Equals((CabMountInfo)obj);
            return base.Equals(obj);
        }
        /// <summary>
        /// Throws if other is null. The prefix comparison is culture-sensitive, not ordinal.
        /// </summary>
        public Boolean Equals(CabMountInfo other)
        {
            return
                (MountPoint.Equals(other.MountPoint))
                &&
                (String.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture))
                &&
                (IsDirectory == other.IsDirectory);
        }

        #region ISerializable Members

        /// <summary>
        /// These keys must match the ones read by the serialization constructor. The cached entry
        /// is not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", MountPoint);
        }


        #endregion
    }
}
