using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// The <see cref="Blob.CopyStatus"/> property is used to determine the status of the copy
    /// operation on the underlying blob object.
    /// </summary>
    [Serializable]
    public enum CopyStatus
    {
        /// <summary>
        /// The blob has no pending copy operations. This value is also retuned when the blob
        /// is the destination of a completed copy operation.
        /// </summary>
        None,

        /// <summary>
        /// The copy operation is in progress.
        /// </summary>
        Pending,

        /// <summary>
        /// The copy operation completed successfully.
        /// </summary>
        Success,

        /// <summary>
        /// The copy operation was aborted by a DELETE Blob or PUT Blob operation.
        /// </summary>
        Aborted,

        /// <summary>
        /// The copy operation encountered a fatal error and failed to complete.
        /// This could be the result of a failure to read or write a source or destination block.
        /// </summary>
        Failed,
    }
}
