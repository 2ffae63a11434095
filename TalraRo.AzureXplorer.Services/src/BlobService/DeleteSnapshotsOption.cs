namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Whether deleting a blob also deletes its snapshots (x-ms-delete-snapshots), or only them.
    /// </summary>
    public enum DeleteSnapshotsOption
    {
        None,
        Include,
        Only
    }
}
