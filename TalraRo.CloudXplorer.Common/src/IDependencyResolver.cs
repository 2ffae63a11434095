/*
 * Resolves one service, one registered for a storage account type, or every registration of a
 * type.
 */
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common
{
    public interface IDependencyResolver
    {
        T Resolve<T>();
        T Resolve<T>(StorageAccountType type);
        IEnumerable<T> ResolveAll<T>();
    }
}
