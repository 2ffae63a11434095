using System;

namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// The permissions a shared access signature or stored access policy grants; written as the
    /// letters r, a, u, w, d, l, p.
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
        Add = 0x10,
        Update = 0x20,
        Process = 0x40
    }
}
