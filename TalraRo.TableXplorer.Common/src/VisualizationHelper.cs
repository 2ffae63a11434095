using System;
using System.Text;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// Provides helper methods to visualize a value.
    /// </summary>
    public static class VisualizationHelper
    {
        /// <summary>
        /// converts a byte buffer to 0xHEX string format.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        public static string ByteBufferToString(byte[] buffer)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");

            // The capacity is two hex digits per byte plus the prefix. Example: {0x0A, 0xFF} gives
            // "0x0AFF", and an empty buffer gives "0x".
            var sb = new StringBuilder("0x", buffer.Length * 2 + 2);
            for (var i = 0; i < buffer.Length; i++)
                sb.Append(buffer[i].ToString("X2"));

            return sb.ToString();

        }

    }
}
