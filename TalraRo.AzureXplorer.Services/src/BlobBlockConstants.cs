/*
 * Byte-size constants built from powers of 1024, with block and page sizes expressed through them.
 */
namespace TalraRo.AzureXplorer.Services
{
    internal static class BlobBlockConstants
    {
        internal const int KB = 1024;
        internal const int MB = KB * KB;
        /// <summary>
        /// 1024 × 1,048,576 = 1,073,741,824, which still fits in an int. One more factor of 1024
        /// would overflow the int type.
        /// </summary>
        internal const int GB = KB * MB;

        internal const long MaximumBlobSizeBeforeTransmittingAsBlocks = 1 * MB;

        internal const long BlockSize = 1 * MB;

        internal const long LargeBlockSize = 4 * MB;

        /// <summary>
        /// A 512-byte page is the inclusive range 0–511 in RangeHeaderFormat.
        /// </summary>
        internal const long PageSize = 512;
    }
}
