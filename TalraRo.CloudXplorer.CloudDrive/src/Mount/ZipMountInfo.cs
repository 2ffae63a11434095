// The ZipMountInfo of this plug-in, written after the OneDrive plug-in's class of that name.
namespace TalraRo.CloudXplorer.CloudDrive.Mount
{
    using System;
    using System.IO;
    using System.Runtime.Serialization;
    using TalraRo.CloudXplorer.Common.Mount;
    using Ionic.Zip;

    /// <summary>
    /// Describes one entry or implied folder inside a mounted zip. Identity is the prefix, the
    /// directory flag and the mount point; the zip entry itself is looked up lazily and is never
    /// serialized.
    /// </summary>
    [Serializable]
    public class ZipMountInfo : MountInfo, IEquatable<ZipMountInfo>, ISerializable
    {
        string m_prefix;

        bool m_isDirectory;

        ZipEntry m_zipEntry;

        ZipMountPoint m_mountPoint;

        public ZipMountInfo(ZipMountPoint mountPoint, bool isDirectory, string prefix)
        {
            if (mountPoint == null)
            {
                throw new ArgumentNullException("mountPoint");
            }

            m_prefix = prefix;
            m_isDirectory = isDirectory;
            m_mountPoint = mountPoint;
        }

        /// <summary>
        /// Only prefix, directory flag and mount point are restored; m_zipEntry stays null until
        /// Initialize runs again against the deserialized mount point.
        /// </summary>
        protected ZipMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (ZipMountPoint)info.GetValue(
                "MountPoint",
                typeof(ZipMountPoint));
        }

        /// <summary>
        /// Looks the entry up once; a null result is not cached, so a missing entry is searched for
        /// again on every call.
        /// </summary>
        void Initialize()
        {
            if (m_zipEntry == null)
            {
                // May be null for folders that exist only as path segments of other entries, so
                // callers must tolerate a missing entry.
                m_zipEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
            }
        }

        #region MountInfo

        public IMountPoint MountPoint
        {
            get
            {
                return m_mountPoint;
            }
        }

        public bool IsDirectory
        {
            get
            {
                return m_isDirectory;
            }
        }

        public override string Prefix
        {
            get
            {
                return m_prefix;
            }
        }

        public override string Path
        {
            get
            {
                return m_prefix;
            }
        }

        /// <summary>
        /// Directories and entries not found in the archive report no size rather than zero.
        /// </summary>
        public override long? Size
        {
            get
            {
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_zipEntry != null)
                    {
                        return m_zipEntry.UncompressedSize;
                    }
                }

                return null;
            }
        }

        public override long? StoredSize
        {
            get
            {
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_zipEntry != null)
                    {
                        return m_zipEntry.CompressedSize;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Trailing separators are trimmed first, so "docs/sub/" yields "sub" instead of an empty
        /// name.
        /// </summary>
        public override string Name
        {
            get
            {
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
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_zipEntry != null)
                    {
                        return m_zipEntry.LastModified;
                    }
                }

                return null;
            }
        }

        #endregion

        #region Equality

        /// <summary>
        /// Hashes only the prefix, which stays consistent with Equals because equal instances
        /// always share a prefix.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is ZipMountInfo)
            {
                return Equals((ZipMountInfo)obj);
            }

            // Non-ZipMountInfo objects fall back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// Prefixes compare with the current culture, matching the comparer used for the entry
        /// cache and listing.
        /// </summary>
        public bool Equals(ZipMountInfo other)
        {
            return MountPoint.Equals(other.MountPoint) &&
                string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) &&
                IsDirectory == other.IsDirectory;
        }

        #endregion

        #region ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", MountPoint);
        }

        #endregion
    }
}
