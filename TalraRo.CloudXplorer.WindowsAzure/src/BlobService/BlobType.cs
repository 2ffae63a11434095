using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// The type of a blob.
    /// </summary>
    [Serializable]
    public enum BlobType
	{
        /// <summary>
        /// Unknown type.
        /// </summary>
		Unknown,
        /// <summary>
        /// Block blob type.
        /// </summary>
        BlockBlob,
        /// <summary>
        /// Page blob type.
        /// </summary>
		PageBlob
	}
}
