/*
 * Bit flags for shared access rights. Values combine, so Read | Write is 3, and None is zero.
 */
using System;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    [Flags]
    public enum SharedAccessPermissions
    {
        None = 0,
        Read = 1 << 0,
        Write = 1 << 1,
        Delete = 1 << 2,
        List = 1 << 3,
        Create = 1 << 4,
    }
}
