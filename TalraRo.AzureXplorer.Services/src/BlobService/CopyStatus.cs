using System;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// The state of the last copy operation of a blob (x-ms-copy-status).
    /// </summary>
    [Serializable]
    public enum CopyStatus
    {
        None,
        Pending,
        Success,
        Aborted,
        Failed
    }
}
