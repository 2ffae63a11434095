using System;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// Public access of a container: none, its blobs, or its blobs and listing.
    /// </summary>
    [Serializable]
    public enum ContainerAccessControl
    {
        Private,

        Blob,

        Container
    }
}
