using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Mount;
using DiscUtils;

namespace TalraRo.CloudXplorer.Azure.DataLake.Mount
{
    /// <summary>
    /// Describes one entry inside the disk by its prefix, "volumeId|fsIndex|label|path"; size,
    /// stored size and date are read lazily from the disk.
    /// </summary>
    [Serializable]
    public class VhdMountInfo : MountInfo, IEquatable<VhdMountInfo>, ISerializable
    {
        private readonly string m_prefix;
        private readonly bool m_isDirectory;

        /// <summary>
        /// Not serialized: it is looked up again through the mount point on first use after
        /// deserialization.
        /// </summary>
        private DiscUtils.DiscFileSystemInfo m_vhdEntry;
        private readonly VhdMountPoint m_mountPoint;

        private long? m_size;
        private long? m_storedSize;

        private string m_name;
        private DateTime? m_lastModifiedUtc;

        public VhdMountInfo(VhdMountPoint mountPoint, bool isDirectory, string prefix)
        {
            if(mountPoint == null) throw new ArgumentNullException("mountPoint");

            m_prefix = prefix;
            m_isDirectory = isDirectory;
            m_mountPoint = mountPoint;
        }

        protected VhdMountInfo(SerializationInfo info, StreamingContext context)
        {
            m_prefix = info.GetString("Prefix");
            m_isDirectory = info.GetBoolean("IsDirectory");
            m_mountPoint = (VhdMountPoint)info.GetValue("MountPoint", typeof(VhdMountPoint));
        }

        /// <summary>
        /// Lookup is deferred until a property needs it, because it may open and parse the whole
        /// disk image.
        /// </summary>
        private void Initialize()
        {
            if(m_vhdEntry == null)
            {
                m_vhdEntry = m_mountPoint.FindEntry(m_isDirectory, m_prefix);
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
            get
            {
                // Counts how many leading system parts the prefix really has, up to
                // SYSTEM_PREFIX_COUNT; appending "|" keeps a short prefix from being over-skipped.
                // E.g. "v1|0|Data|a\b.txt" gives 3 and a path of "a\b.txt"; "v1|0|Data" gives 3
                // and an empty path.
                var systemPartCount = new[] { m_prefix, "|" }
                    .SelectMany(x => x.Split("|".ToCharArray()))
                    .Take(VhdMountPoint.SYSTEM_PREFIX_COUNT).Count();

                return string.Join("|", m_prefix.Split("|".ToCharArray()).Skip(systemPartCount));
            }
        }

        public override long? Size
        {
            get
            {
                // Directories never get a size; a failed read leaves the value null and the next
                // call tries again.
                if(!IsDirectory && (!m_size.HasValue))
                {
                    Initialize();
                    if(m_vhdEntry != null && m_vhdEntry is DiscFileInfo)
                    {
                        try
                        {
                            m_size = ((DiscFileInfo)m_vhdEntry).Length;
                        }
                        catch(Exception)
                        {
                        }
                    }
                }

                return m_size;
            }
        }

        public override long? StoredSize
        {
            get
            {
                if(!IsDirectory && (!m_storedSize.HasValue))
                {
                    Initialize();
                    if(m_vhdEntry != null && m_vhdEntry is DiscFileInfo)
                    {
                        try
                        {
                            m_storedSize = ((DiscFileInfo)m_vhdEntry).Length;
                        }
                        catch(Exception)
                        {
                        }
                    }
                }

                return m_storedSize;
            }
        }

        public override string Name
        {
            get
            {
                if(m_name == null)
                {
                    // Separators are trimmed first so a trailing slash still yields the last
                    // segment, e.g. "a\b\" gives "b".
                    m_name = System.IO.Path.GetFileName(
                        Path.TrimEnd(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar));
                }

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
                if(!IsDirectory && (!m_lastModifiedUtc.HasValue))
                {
                    Initialize();
                    if(m_vhdEntry != null)
                    {
                        try
                        {
                            m_lastModifiedUtc = m_vhdEntry.LastWriteTimeUtc;
                        }
                        catch(Exception)
                        {
                        }
                    }
                }

                return m_lastModifiedUtc;
            }
        }

        public override int GetHashCode()
        {
            // Hashing only the prefix agrees with Equals, which requires equal prefixes.
            return Prefix.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is VhdMountInfo)
            {
                return Equals((VhdMountInfo)obj);
            }

            return base.Equals(obj);
        }

        public bool Equals(VhdMountInfo other)
        {
            // The culture-sensitive comparison is kept as it is; GetHashCode must stay consistent
            // with whatever comparison is used here.
            return MountPoint.Equals(other.MountPoint) && string.Equals(Prefix, other.Prefix, StringComparison.CurrentCulture) &&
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
