namespace TalraRo.CloudXplorer.AzureBlobs.Vhd
{
    using System;

    /// <summary>
    /// Represents the block allocation table within the sparse layer of a VHD.
    /// </summary>
    /// <remarks>
    /// Each entry describes the byte offset of the corresponding virtual block within the sparse layer of the VHD.
    /// </remarks>
    internal class BlockAllocationTable
    {
        /// <summary>
        /// Raw entries in 512-byte sectors, already converted from big-endian order.
        /// </summary>
        private uint[] m_entries;

        /// <summary>
        /// Creates a new instance of the BlockAllocationTable class.
        /// </summary>
        /// <param name="maxEntries">The number of blocks within the disk.</param>
        private BlockAllocationTable(int maxEntries)
        {
            if (maxEntries < 0)
            {
                throw new ArgumentOutOfRangeException("maxEntries");
            }

            m_entries = new uint[maxEntries];
        }

        /// <summary>
        /// Gets an entry from the block allocation table.
        /// </summary>
        /// <returns>The value of the specified entry. The value should be multiplied by 512 to find the actual byte offset.</returns>
        public uint this[int index]
        {
            get { return m_entries[index]; }
        }

        public int Size
        {
            get { return m_entries.Length; }
        }

        /// <summary>
        /// uint.MaxValue marks a block with no data in the sparse layer; any other value is an
        /// allocated sector offset.
        /// </summary>
        public bool IsValid(int index)
        {
            if (index < 0 || index >= m_entries.Length)
            {
                throw new ArgumentOutOfRangeException("index");
            }

            return m_entries[index] != uint.MaxValue;
        }

        /// <summary>
        /// Reads a block allocation table from a byte array.
        /// </summary>
        /// <param name="buffer">The byte array to load from.</param>
        /// <returns>The newly loaded block allocation table.</returns>
        public static BlockAllocationTable FromByteArray(byte[] buffer)
        {
            if (buffer == null)
            {
                throw new ArgumentNullException("buffer");
            }
            else if (buffer.Length == 0 || buffer.Length % 4 != 0)
            {
                throw new ArgumentException();
            }

            // Create a new block allocation table
            int numEntries = buffer.Length / 4;
            BlockAllocationTable bat = new BlockAllocationTable(numEntries);

            // For each of the entries
            for (int i = 0; i < numEntries; ++i)
            {
                // Read the entries from the appropriate offset
                // These values are in 512 byte sectors always, and are big-endian format
                bat.m_entries[i] = VhdHelper.ToUInt32BigEndian(buffer, i * 4);
            }

            return bat;
        }
    }
}
