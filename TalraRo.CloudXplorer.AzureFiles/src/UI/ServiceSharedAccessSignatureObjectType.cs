/*
 * Picks whether a service shared access signature targets a whole share or a single file.
 */
using System;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    [Serializable]
    internal enum ServiceSharedAccessSignatureObjectType
    {
        Share,
        File
    }
}
