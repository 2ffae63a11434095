namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Enumeration used to specify whether the snapshot of blob to be deleted should be included
    /// or the blob and all its snapshots, or only the snapshots should be deleted.
    /// </summary>
    public enum DeleteSnapshotsOption
    {
        /// <summary>
        /// Delete the blob only.
        /// </summary>
        None,

        /// <summary>
        /// Delete the blob and its snapshots.
        /// </summary>
        Include,

        /// <summary>
        /// Delete only the shapshot of the blob.
        /// </summary>
        Only
    }
}
