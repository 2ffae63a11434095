/*
 * Describes one entry path inside a mounted zip archive, either a file or a directory, for the
 * mount browsing layer. Size, stored size and last-modified time come from the owning
 * ZipMountPoint's FindEntry on first use, so building the item does not open the archive.
 * Directories never do that lookup and report null for all three. Only the prefix, the directory
 * flag and the mount point are serialized, so the cached entry is looked up again after
 * deserialization. Equality compares the mount point, the exact prefix and the directory flag.
 */
using System;
using System.IO;
using TalraRo.CloudXplorer.Common.Mount;
using Ionic.Zip;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TalraRo.CloudXplorer.AzureFiles.Mount
{
    [Serializable]
    public class ZipMountInfo : MountInfo, IEquatable<ZipMountInfo>, ISerializable
    {
        #region Fields

        private string m_prefix;
        private bool m_isDirectory;
        /// <summary>
        /// Cached archive entry. It stays null until Initialize runs, and it also stays null when
        /// FindEntry finds no match, so each later property read tries the lookup again.
        /// </summary>
        private ZipEntry m_zipEntry;
        private ZipMountPoint m_mountPoint;

        #endregion

        #region Constructor

        public ZipMountInfo(ZipMountPoint mountPoint, bool isDirectory, string prefix)
        {
            if (mountPoint == null) throw new ArgumentNullException("mountPoint");

            m_prefix = prefix;
            m_isDirectory = isDirectory;
            m_mountPoint = mountPoint;
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Reads the same three keys that GetObjectData writes. m_zipEntry is left null, so the
        /// entry is found again on first use.
        /// </summary>
        protected ZipMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (ZipMountPoint)info.GetValue("MountPoint", typeof(ZipMountPoint));
        }

        #endregion

        #region Overrides

        private void Initialize()
        {
            // Don't open the zip file unless we need to.

            if (m_zipEntry == null)
                m_zipEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
        }

        #region Properties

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

        /// <summary>
        /// Path and Prefix are the same full entry name, for example "docs/report.txt" for a file
        /// or "docs/" for a directory.
        /// </summary>
        public override string Path
        {
            get { return m_prefix; }
        }

        public override long? Size
        {
            get 
            {
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_zipEntry != null)
                        return m_zipEntry.UncompressedSize;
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
                        return m_zipEntry.CompressedSize;
                }

                return null;
            }
        }

        public override string Name
        {
            get
            {
                // Trailing separators are trimmed before the last segment is taken, so "docs/sub/"
                // yields "sub" rather than an empty string.
                return System.IO.Path.GetFileName(Path.TrimEnd(
                    new[] {System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar}));
            }
        }

        public override string Type
        {
            get { return null; }
        }

        public override DateTime? LastModifiedUtc
        {
            get 
            {
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_zipEntry != null)
                        return m_zipEntry.LastModified;
                }

                return null;
            }
        }

        #endregion

        #region Object Method Overrides

        /// <summary>
        /// Hashes the prefix only. Items with the same prefix but a different mount point or
        /// directory flag share a hash, and Equals then tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is ZipMountInfo)
                return Equals((ZipMountInfo)obj);

            return base.Equals(obj);
        }

        #endregion

        #region IEquatable

        public bool Equals(ZipMountInfo other)
        {
            return MountPoint.Equals(other.MountPoint)
                && string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture)
                && IsDirectory == other.IsDirectory;
        }

        #endregion

        #region ISerializable

        [SecurityPermission(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Prefix", Prefix);
            info.AddValue("IsDirectory", IsDirectory);
            info.AddValue("MountPoint", MountPoint);
        }

        #endregion

        #endregion
    }
}
