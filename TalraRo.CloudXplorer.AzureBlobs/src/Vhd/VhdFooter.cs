namespace TalraRo.CloudXplorer.AzureBlobs.Vhd
{
    using System;
    using System.Text;

    /// <summary>
    /// The 512-byte footer at the end of every VHD (and at the start of a dynamic one).
    /// </summary>
    public class VhdFooter
    {
        public const int Size = 512;

        private const string Cookie = "conectix";

        private readonly byte[] m_data;

        /// <summary>
        /// Builds the footer of a disk of the given data size.
        /// </summary>
        public VhdFooter(long size, DiskType diskType)
        {
            m_data = new byte[Size];
            Encoding.ASCII.GetBytes(Cookie, 0, Cookie.Length, m_data, 0);
            VhdHelper.WriteBigEndian(m_data, 8, 2, 4);                                        // features: reserved
            VhdHelper.WriteBigEndian(m_data, 12, 0x00010000, 4);                               // format version 1.0
            VhdHelper.WriteBigEndian(m_data, 16, diskType == DiskType.Fixed ? ulong.MaxValue : Size, 8); // data offset
            VhdHelper.WriteBigEndian(m_data, 24, (ulong)(DateTime.UtcNow - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds, 4);
            Encoding.ASCII.GetBytes("cxpl", 0, 4, m_data, 28);                                 // creator application
            VhdHelper.WriteBigEndian(m_data, 32, 0x00010000, 4);                               // creator version
            Encoding.ASCII.GetBytes("Wi2k", 0, 4, m_data, 36);                                 // creator host OS
            VhdHelper.WriteBigEndian(m_data, 40, (ulong)size, 8);                              // original size
            VhdHelper.WriteBigEndian(m_data, 48, (ulong)size, 8);                              // current size
            VhdHelper.WriteBigEndian(m_data, 56, GetGeometry(size), 4);
            VhdHelper.WriteBigEndian(m_data, 60, (ulong)diskType, 4);
            Guid.NewGuid().ToByteArray().CopyTo(m_data, 68);
            VhdHelper.WriteBigEndian(m_data, 64, GetChecksum(m_data), 4);
        }

        private VhdFooter(byte[] data)
        {
            m_data = data;
        }

        public long CurrentSize
        {
            get { return (long)VhdHelper.ToUInt64BigEndian(m_data, 48); }
        }

        public DiskType DiskType
        {
            get { return (DiskType)VhdHelper.ToUInt32BigEndian(m_data, 60); }
        }

        /// <summary>
        /// Reads a footer; null when the cookie or the checksum does not match.
        /// </summary>
        public static VhdFooter FromByteArray(byte[] buffer, int offset)
        {
            if (buffer == null || buffer.Length - offset < Size || Encoding.ASCII.GetString(buffer, offset, Cookie.Length) != Cookie)
            {
                return null;
            }

            var data = new byte[Size];
            Array.Copy(buffer, offset, data, 0, Size);
            return VhdHelper.ToUInt32BigEndian(data, 64) == GetChecksum(data) ? new VhdFooter(data) : null;
        }

        public byte[] ToByteArray()
        {
            return (byte[])m_data.Clone();
        }

        /// <summary>
        /// The one's complement of the byte sum, the checksum field itself left out.
        /// </summary>
        private static uint GetChecksum(byte[] data)
        {
            uint sum = 0;
            for (int i = 0; i < Size; i++)
            {
                if (i < 64 || i > 67)
                {
                    sum += data[i];
                }
            }

            return ~sum;
        }

        /// <summary>
        /// Cylinders, heads and sectors per track as the VHD format computes them from the size.
        /// </summary>
        private static uint GetGeometry(long size)
        {
            long totalSectors = Math.Min(size / 512, 65535L * 16 * 255);
            long sectorsPerTrack, heads, cylinderTimesHeads;
            if (totalSectors >= 65535L * 16 * 63)
            {
                sectorsPerTrack = 255;
                heads = 16;
                cylinderTimesHeads = totalSectors / sectorsPerTrack;
            }
            else
            {
                sectorsPerTrack = 17;
                cylinderTimesHeads = totalSectors / sectorsPerTrack;
                heads = Math.Max((cylinderTimesHeads + 1023) / 1024, 4);
                if (cylinderTimesHeads >= heads * 1024 || heads > 16)
                {
                    sectorsPerTrack = 31;
                    heads = 16;
                    cylinderTimesHeads = totalSectors / sectorsPerTrack;
                }

                if (cylinderTimesHeads >= heads * 1024)
                {
                    sectorsPerTrack = 63;
                    heads = 16;
                    cylinderTimesHeads = totalSectors / sectorsPerTrack;
                }
            }

            long cylinders = cylinderTimesHeads / heads;
            return (uint)((cylinders << 16) | (heads << 8) | sectorsPerTrack);
        }
    }
}
