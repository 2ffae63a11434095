using System;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Mount;
using Ionic.Zip;

namespace TalraRo.CloudXplorer.AzureBlobs.Mount
{
    /// <summary>
    /// Describes one file or folder inside a mounted zip archive; only the prefix, directory flag and
    /// mount point are serialized, and the entry and name are rebuilt lazily.
    /// </summary>
    [Serializable]
    public class ZipMountInfo : MountInfo, IEquatable<ZipMountInfo>, ISerializable
    {
        private string m_prefix;
        private bool m_isDirectory;
        private ZipEntry m_zipEntry;
        private ZipMountPoint m_mountPoint;
        private string m_name;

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

        protected ZipMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            // The cached entry and name are left null here and are filled again on first use.
            m_mountPoint = (ZipMountPoint)info.GetValue("MountPoint", typeof(ZipMountPoint));
        }

        /// <summary>
        /// Looks the entry up once and caches it; when FindEntry returns null, later calls try the
        /// lookup again.
        /// </summary>
        private void Initialize()
        {
            if (m_zipEntry == null)
            {
                m_zipEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
            }
        }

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

        public override long? Size
        {
            get 
            {
                // Folders have no entry of their own, so size and date are only read for files,
                // and a missing entry gives null.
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

        public override string Name
        {
            get
            {
                if (m_name == null)
                {
                    // Trailing separators are trimmed first, because GetFileName returns an empty
                    // string for a path ending in one; for example "docs/sub/" gives "sub".
                    m_name = System.IO.Path.GetFileName(this.Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
                }

                return m_name;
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
                        return m_zipEntry.LastModified.ToUniversalTime();
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Hashes only the prefix, which is consistent with Equals, since items that are equal
        /// always share a prefix.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }

        public override bool Equals(Object obj)
        {
            if (obj is ZipMountInfo)
            {
                return Equals((ZipMountInfo)obj);
            }
            else
            {
                // For other types this falls back to reference equality.
                return base.Equals(obj);
            }
        }

        public bool Equals(ZipMountInfo other)
        {
            // Compares the mount point, the prefix under the current culture, and the directory
            // flag; a null argument throws.
            return MountPoint.Equals(other.MountPoint) && String.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) && IsDirectory == other.IsDirectory;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", MountPoint);
        }
    }
}
