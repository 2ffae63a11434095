using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Gets the object type for a <see cref="Blob"/> or a <see cref="Container"/>.
    /// </summary>
    [Serializable]
    public enum SharedAccessSignatureObjectType
    {
        /// <summary>
        /// Container access control.
        /// </summary>
        Container,

        /// <summary>
        /// Blob access control.
        /// </summary>
        Blob,
    }
}
