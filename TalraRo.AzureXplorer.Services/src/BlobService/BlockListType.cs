namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Which blocks Get Block List returns; sent as the lowercased name.
    /// </summary>
    internal enum BlockListType
    {
        Committed,
        Uncommitted,
        All
    }
}
