using System;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// The public access level of a container.
    /// </summary>
    [Serializable]
    public enum ContainerAccessControl
    {
        Private,
        Blob,
        Container
    }
}
