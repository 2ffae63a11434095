using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Container access control.
    /// </summary>
    [Serializable]
    public enum ContainerAccessControl
    {
        /// <summary>
        /// Private access.
        /// </summary>
        Private,

        /// <summary>
        /// Container access control - no public listing available.
        /// </summary>
        Blob,

        /// <summary>
        /// Container access control - public listing available.
        /// </summary>
        Container,
    }
}
