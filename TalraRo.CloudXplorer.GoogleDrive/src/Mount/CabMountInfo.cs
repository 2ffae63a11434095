/*
 * Describes one file or directory inside a Cab mount point, identified by its prefix, for the
 * mount layer, and can be serialized through ISerializable. Only the prefix, the directory flag
 * and the mount point are stored and serialized. The matching CabEntry is looked up from the mount
 * point only when Size or LastModifiedUtc first needs it, and the name is derived from the prefix
 * and then cached. Two instances are equal when their mount point, prefix and directory flag all
 * match.
 */
using System;
using System.Runtime.Serialization;
using System.IO;

using TalraRo.CloudXplorer.Mount;
using TalraRo.CloudXplorer.Mount.Cab;
using TalraRo.CloudXplorer.Common.Mount;

namespace TalraRo.CloudXplorer.GoogleDrive.Mount
{
    [Serializable]
    public class CabMountInfo : MountInfo, IEquatable<CabMountInfo>, ISerializable
    {
        private string m_prefix;
        private bool m_isDirectory;
        /// <summary>
        /// Filled lazily by Initialize. It stays null while FindEntry finds nothing, so the lookup
        /// is tried again on the next access.
        /// </summary>
        private CabEntry m_cabEntry;
        private CabMountPoint m_mountPoint;
        /// <summary>
        /// Cache for Name. It is not serialized, so it is rebuilt after deserialization.
        /// </summary>
        private string m_name;

        public CabMountInfo(CabMountPoint mountPoint, bool isDirectory, string prefix)
        {
            // Only the mount point is checked; the prefix is stored as given.
            if (mountPoint == null)
            {
                throw new ArgumentNullException("mountPoint");
            }

            this.m_prefix = prefix;
            this.m_isDirectory = isDirectory;
            this.m_mountPoint = mountPoint;
        }

        /// <summary>
        /// Reads back the three keys that GetObjectData writes. The cached entry and name start
        /// null and are rebuilt when first needed.
        /// </summary>
        protected CabMountInfo(SerializationInfo info, StreamingContext context)
        {
            this.m_prefix = info.GetString("Prefix");
            this.m_isDirectory = info.GetBoolean("IsDirectory");

            this.m_mountPoint = (CabMountPoint)info.GetValue("MountPoint", typeof(CabMountPoint));
        }

        private void Initialize()
        {
            if (m_cabEntry == null)
            {
                m_cabEntry = m_mountPoint.FindEntry(false, m_prefix);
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
                // Directories report no size. A file also reports null when its entry cannot be
                // found.
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_cabEntry != null)
                    {
                        return m_cabEntry.Length;
                    }
                }

                return null;
            }
        }
        public override long? StoredSize
        {
            get
            {
                return null;
            }
        }
        public override string Name
        {
            get
            {
                if (m_name == null)
                {
                    // Trailing separators are trimmed first so that a directory prefix gives its
                    // last segment: "docs/sub/" becomes "docs/sub", and GetFileName returns "sub".
                    m_name = System.IO.Path.GetFileName(Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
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
                // Same rule as Size: null for directories and for files whose entry is not found.
                if (!IsDirectory)
                {
                    Initialize();

                    if (m_cabEntry != null)
                    {
                        return m_cabEntry.LastModified;
                    }
                }

                return null;
            }
        }

        public override int GetHashCode()
        {
            // Hashes only the prefix, which is one of the three values Equals compares.
            return Prefix.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            if (obj is CabMountInfo)
            {
                return Equals((CabMountInfo)obj);
            }

            // Any object that is not a CabMountInfo falls back to base.Equals.
            return base.Equals(obj);
        }
        public bool Equals(CabMountInfo other)
        {
            // Mount points must be equal, prefixes must be equal under current-culture comparison,
            // and the directory flags must match.
            return this.MountPoint.Equals(other.MountPoint)
                    && string.Equals(this.Prefix, other.Prefix, StringComparison.CurrentCulture)
                    && this.IsDirectory == other.IsDirectory;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These key names must match the ones read by the protected constructor, or
            // deserialization fails.
            info.AddValue("Prefix", this.Prefix);
            info.AddValue("IsDirectory", this.IsDirectory);

            info.AddValue("MountPoint", this.MountPoint);
        }
    }
}
