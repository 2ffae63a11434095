namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Common shape of blobs and blob directories; Tag is the only member callers may set.
    /// </summary>
    public interface IBlobItem
    {
        string Uri { get; }

        string AbsolutePath { get; }

        string Name { get; }

        Container Container { get; }

        BlobDirectory Parent { get; }

        object Tag { get; set; }
    }
}
