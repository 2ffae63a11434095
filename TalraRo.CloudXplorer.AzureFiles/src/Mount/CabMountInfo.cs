/*
 * Describes one entry inside a mounted cabinet archive for the file listing. It wraps a mount
 * point, a path prefix and a directory flag. The matching archive entry is looked up only when a
 * file's size or modification time is first read. Equality and hashing rest on the mount point,
 * prefix and directory flag. Those three values are also all that serialization writes and reads
 * back, so a deserialized instance finds its entry again lazily.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Mount;
using TalraRo.CloudXplorer.Mount.Cab;

namespace TalraRo.CloudXplorer.AzureFiles.Mount
{
    [Serializable]
    public class CabMountInfo : MountInfo, IEquatable<CabMountInfo>, ISerializable
    {
        /// <summary>
        /// Path of the entry within the archive; returned as both Prefix and Path, and used to look
        /// up the entry.
        /// </summary>
        private string m_prefix;
        private bool m_isDirectory;
        /// <summary>
        /// Cached archive entry filled by Initialize; stays null for directories and whenever the
        /// lookup finds nothing.
        /// </summary>
        private CabEntry m_cabEntry;
        private CabMountPoint m_mountPoint;

        public CabMountInfo(CabMountPoint mountPoint, bool isDirectory, string prefix)
        {
            if (mountPoint == null)
                throw new ArgumentNullException("mountPoint");
            m_prefix = prefix;
            m_isDirectory = isDirectory;
            m_mountPoint = mountPoint;
        }

        /// <summary>
        /// Restores only the three serialized values; the archive entry is not stored and is looked
        /// up again on first use.
        /// </summary>
        protected CabMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (CabMountPoint)info.GetValue("MountPoint", typeof(CabMountPoint));
        }

        /// <summary>
        /// Only a non-null lookup result is cached, so when the entry is not found each later call
        /// searches the mount point again.
        /// </summary>
        private void Initialize()
        {
            if (m_cabEntry == null)
                m_cabEntry = m_mountPoint.FindEntry(false, m_prefix);
        }

        #region Public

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

        public override long? Size
        {
            get
            {
                // Directories report no size, and neither does a file whose entry cannot be found.
                if (!IsDirectory)
                {
                    Initialize();
                    if (m_cabEntry != null)
                        return m_cabEntry.Length;
                }
                return null;
            }
        }

        public override long? StoredSize
        {
            get { return null; }
        }

        private string m_name;

        public override string Name
        {
            get
            {
                // System.IO.Path is spelled out because Path here is this class's own property.
                // Trailing separators are trimmed first, so "docs/sub/" becomes "docs/sub" and
                // yields "sub". The result is cached, which holds because the prefix never changes
                // after construction.
                if (m_name == null)
                    m_name = System.IO.Path
                        .GetFileName(
                            Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
                return m_name;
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
                    if (m_cabEntry != null)
                        return m_cabEntry.LastModified;
                }
                return null;
            }
        }

        #endregion

        #region Base

        /// <summary>
        /// Hashes only Prefix, one of the three values that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is CabMountInfo)
                return Equals((CabMountInfo)obj);
            // Objects of any other type go to the base class comparison.
            return base.Equals(obj);
        }

        #endregion

        #region IEquatable<CabMountInfo>

        public bool Equals(CabMountInfo other)
        {
            // Prefixes are compared with the current culture's rules, so the result can depend on
            // the machine's culture settings.
            return this.MountPoint.Equals(other.MountPoint) &&
                String.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) &&
                IsDirectory == other.IsDirectory;
        }

        #endregion

        #region ISerializable

        /// <summary>
        /// Writes the same three names and values that the serialization constructor reads.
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
