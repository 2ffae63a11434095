using System;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// The rights a shared access signature or stored access policy grants.
    /// </summary>
    [Serializable]
    [Flags]
    public enum SharedAccessPermissions
    {
        None = 0,

        Read = 0x01,

        Write = 0x02,

        Delete = 0x04,

        List = 0x08,

        Create = 0x10
    }
}
