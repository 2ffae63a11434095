using System;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// The resource a blob service shared access signature is for (signed resource "c" or "b").
    /// </summary>
    [Serializable]
    public enum BlobSharedAccessSignatureObjectType
    {
        Container,
        Blob
    }
}
