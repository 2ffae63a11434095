namespace TalraRo.CloudXplorer.AzureBlobs.Vhd
{
    /// <summary>
    /// Big-endian field access for the VHD structures.
    /// </summary>
    internal static class VhdHelper
    {
        public static uint ToUInt32BigEndian(byte[] buffer, int offset)
        {
            return (uint)((buffer[offset] << 24) | (buffer[offset + 1] << 16) | (buffer[offset + 2] << 8) | buffer[offset + 3]);
        }

        public static ulong ToUInt64BigEndian(byte[] buffer, int offset)
        {
            return ((ulong)ToUInt32BigEndian(buffer, offset) << 32) | ToUInt32BigEndian(buffer, offset + 4);
        }

        public static void WriteBigEndian(byte[] buffer, int offset, ulong value, int length)
        {
            for (int i = length - 1; i >= 0; i--)
            {
                buffer[offset + i] = (byte)value;
                value >>= 8;
            }
        }
    }
}
