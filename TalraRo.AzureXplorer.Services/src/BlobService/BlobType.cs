using System;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// The type of a blob.
    /// </summary>
    [Serializable]
    public enum BlobType
    {
        Unknown,
        BlockBlob,
        PageBlob
    }
}
