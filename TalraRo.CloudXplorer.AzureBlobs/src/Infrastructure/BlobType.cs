using System;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// The kind of a blob; the values are those of the storage client's BlobType.
    /// </summary>
    [Serializable]
    public enum BlobType
    {
        Unspecified,

        PageBlob,

        BlockBlob,

        AppendBlob
    }
}
