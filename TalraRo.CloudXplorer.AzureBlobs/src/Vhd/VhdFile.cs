namespace TalraRo.CloudXplorer.AzureBlobs.Vhd
{
    using System.IO;
    using TalraRo.CloudXplorer.Common.Storage;

    /// <summary>
    /// A local VHD file opened for upload: fixed disks are read as they lie, dynamic and
    /// differencing disks through DiscUtils, which expands their blocks.
    /// </summary>
    public class VhdFile
    {
        private readonly string m_path;

        private VhdFile(string path, VhdFooter footer)
        {
            m_path = path;
            Footer = footer;
        }

        public VhdFooter Footer { get; private set; }

        public DiskType DiskType
        {
            get { return Footer.DiskType; }
        }

        /// <summary>
        /// The size of the virtual disk's data, without the footer.
        /// </summary>
        public long MaxSize
        {
            get { return Footer.CurrentSize; }
        }

        /// <summary>
        /// Returns null when the file carries no valid VHD footer.
        /// </summary>
        public static VhdFile Open(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                if (stream.Length < VhdFooter.Size)
                {
                    return null;
                }

                var buffer = new byte[VhdFooter.Size];
                stream.Position = stream.Length - VhdFooter.Size;
                stream.Read(buffer, 0, buffer.Length);
                var footer = VhdFooter.FromByteArray(buffer, 0);
                return footer != null ? new VhdFile(path, footer) : null;
            }
        }

        /// <summary>
        /// The disk's data (MaxSize bytes); disposing the stream closes the file.
        /// </summary>
        public Stream GetStream()
        {
            if (DiskType == DiskType.Fixed)
            {
                return new PartialReadStream(new FileStream(m_path, FileMode.Open, FileAccess.Read, FileShare.Read), 0, MaxSize, true);
            }

            var disk = new DiscUtils.Vhd.Disk(m_path, FileAccess.Read);
            return new DiskStream(disk, MaxSize);
        }

        /// <summary>
        /// Nothing stays open between calls: each stream owns its file.
        /// </summary>
        public void Close()
        {
        }

        private sealed class DiskStream : PartialReadStream
        {
            private readonly DiscUtils.Vhd.Disk m_disk;

            public DiskStream(DiscUtils.Vhd.Disk disk, long length)
                : base(disk.Content, 0, length, true)
            {
                m_disk = disk;
            }

            protected override void Dispose(bool disposing)
            {
                base.Dispose(disposing);
                if (disposing)
                {
                    m_disk.Dispose();
                }
            }
        }
    }
}
