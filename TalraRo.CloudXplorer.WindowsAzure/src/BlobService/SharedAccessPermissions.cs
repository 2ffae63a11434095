using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// The container level permissions the shared access signature (SAS) grants to the client.
    /// </summary>
    [Serializable]
    [Flags]
    public enum SharedAccessPermissions
    {
        /// <summary>
        /// No permission has been specified.
        /// </summary>
        None,

        /// <summary>
        /// Allows for reading the content, block list, properties, metadata and the list blobs result.
        /// </summary>
        Read   = 0x01,

        /// <summary>
        /// Allows for writing new block list, new pages and the creation of new blobs.
        /// </summary>
        Write  = 0x02,

        /// <summary>
        /// Allows for the delete operation.
        /// </summary>
        Delete = 0x04,

        /// <summary>
        /// Allows for listing the list blobs result.
        /// </summary>
        List   = 0x08,
    }
}
