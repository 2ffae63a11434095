using System;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    /// <summary>
    /// The rights a table shared access policy grants.
    /// </summary>
    [Flags]
    internal enum SharedAccessPermissions
    {
        None = 0,
        Query = 1,
        Add = 2,
        Update = 4,
        Delete = 8
    }
}
