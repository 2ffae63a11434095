/*
 * Exposes the storage account type a registered dependency applies to.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common
{
    public interface IDependencyMetadata
    {
        StorageAccountType AccountType { get; }
    }
}
