namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// What a service shared access signature is made for.
    /// </summary>
    internal enum ServiceSharedAccessSignatureObjectType
    {
        Container,

        Blob
    }
}
