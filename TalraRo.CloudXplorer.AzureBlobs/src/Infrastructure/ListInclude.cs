using System;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// Extra data a blob listing returns.
    /// </summary>
    [Flags]
    public enum ListInclude
    {
        None = 0,

        IncludeSnapshots = 0x01,

        IncludeMetadata = 0x02,

        IncludeCopyState = 0x04
    }
}
