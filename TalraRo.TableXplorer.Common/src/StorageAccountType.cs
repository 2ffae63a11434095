using System;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// The type of storage account.
    /// </summary>
    [Serializable]
    public enum StorageAccountType
    {
        /// <summary>
        /// Account for the local dev instance.
        /// </summary>
        LocalDev,
        /// <summary>
        /// Account for an Azure account.
        /// </summary>
        WindowsAzure
    }
}
