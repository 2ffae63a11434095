using Ionic.Zip;
using System;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System.IO;
using System.Runtime.Serialization;


namespace TalraRo.CloudXplorer.GoogleStorage.Mount
{
    /// <summary>
    /// Describes one file or folder inside a mounted ZIP archive, identified by its path within the
    /// archive. Entry metadata is looked up lazily from the mount point.
    /// </summary>
    [Serializable]
    public class ZipMountInfo : MountInfo, IEquatable<ZipMountInfo>, ISerializable
    {
        private string m_prefix;
        private bool m_isDirectory;
        private ZipEntry m_zipEntry;
        private ZipMountPoint m_mountPoint;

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
        /// The cached ZipEntry is not serialized, so after deserialization it is found again on
        /// first use.
        /// </summary>
        protected ZipMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (ZipMountPoint)info.GetValue("MountPoint", typeof(ZipMountPoint));
        }

        private void Initialize()
        {
            if (m_zipEntry == null)
            {
                // A null result is not cached, so each later property access repeats the lookup.
                m_zipEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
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
        /// Folders, and paths with no matching entry, report null instead of zero.
        /// </summary>
        public override long? Size
        {
            get
            {
                if (IsDirectory == false)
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
                if (IsDirectory == false)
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

        public override string Name
        {
            // Trailing separators are removed first so that folders get a name. For "a/b/" the
            // name is "b".
            get { return System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar)); }
        }

        public override string Type
        {
            get { return null; }
        }

        public override DateTime? LastModifiedUtc
        {
            get
            {
                if (IsDirectory == false)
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

        /// <summary>
        /// Equal instances share a prefix, so hashing only the prefix stays consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var info = obj as ZipMountInfo;
            if (info != null)
            {
                return Equals(info);
            }
            return base.Equals(obj);
        }

        public bool Equals(ZipMountInfo other)
        {
            return MountPoint.Equals(other.MountPoint) &&
                string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) &&
                IsDirectory == other.IsDirectory;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", MountPoint);
        }
    }
}
