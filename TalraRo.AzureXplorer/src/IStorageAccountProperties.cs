/*
 * Storage account credentials that can be cloned and converted into the storage account object
 * used by the service clients.
 */
using System;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer
{
    [Obfuscation(Feature = "properties renaming")]
    public interface IStorageAccountProperties : ICloneable
    {
        string AccountName { get; }
        string AccountKey { get; }
        IStorageAccount ToStorageAccount();
    }
}
