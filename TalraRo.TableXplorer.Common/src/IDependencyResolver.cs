using System.Collections.Generic;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// The container behind IoC: registered services, the provider for an account type, and the
    /// per-context instances of the table forms.
    /// </summary>
    public interface IDependencyResolver
    {
        T GetInstance<T>();
        IEnumerable<T> GetInstances<T>();
        T Resolve<T>();
        T Resolve<T>(StorageAccountType type) where T : IStorageAccountContext;
        IEnumerable<T> ResolveAll<T>();
        void RegisterInstance(object context, object instance);
        T GetInstance<T>(object context) where T : class;
        void Release(object context);
    }
}
