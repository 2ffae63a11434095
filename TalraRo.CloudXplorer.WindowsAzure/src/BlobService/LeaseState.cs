using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// The <see cref="Blob.LeaseState"/> indicates the state of a blob.
    /// </summary>
    [Serializable]
    public enum LeaseState
    {
        /// <summary>
        /// The lease is currently available.
        /// </summary>
        Available,

        /// <summary>
        /// The lease is currently leased.
        /// </summary>
        Leased,

        /// <summary>
        /// The lease has expired.
        /// </summary>
        Expired,

        /// <summary>
        /// The lease is currently in the process of breaking.
        /// </summary>
        Breaking,

        /// <summary>
        /// The lease has been broken, but hasn't expired yet.
        /// </summary>
        Broken
    }
}
