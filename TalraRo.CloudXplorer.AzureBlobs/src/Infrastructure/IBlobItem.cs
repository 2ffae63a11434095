namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// What blobs and folders share in a listing.
    /// </summary>
    public interface IBlobItem
    {
        string Uri { get; }

        string Name { get; }

        Container Container { get; }
    }
}
