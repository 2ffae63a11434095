/*
 * Wraps a static DryIoc container behind IDependencyResolver. The static constructor fills the
 * container once with the application's managers and the storage services for each account type.
 * Resolution failures are swallowed: a single lookup returns the default value and a multi lookup
 * returns an empty sequence. Azure, Azure development storage and SimpleDB services share the same
 * three interfaces, and Resolve<T>(StorageAccountType) picks among them by their Type. Separately,
 * each resolver instance keeps a map from a caller-given context object to instances keyed by
 * runtime type, handled by RegisterInstance, GetInstance(context) and Release.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalraRo.TableXplorer.Azure;
using TalraRo.TableXplorer.Commands;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Hierarchy;
using DryIoc;
using LoggingManager = TalraRo.TableXplorer.Common.Logging.LoggingManager;
using StorageAccountInfoFactory = TalraRo.TableXplorer.Azure.StorageAccountInfoFactory;
using StorageAccountManager = TalraRo.TableXplorer.Azure.StorageAccountManager;
using StorageTableManager = TalraRo.TableXplorer.Azure.StorageTableManager;

namespace TalraRo.TableXplorer.Infrastructure
{
    internal class DryIocDependencyResolver : IDependencyResolver
    {
        /// <summary>
        /// Shared by every resolver instance. The static constructor fills it once per AppDomain,
        /// before the class is first used.
        /// </summary>
        private static readonly Container Container;

        static DryIocDependencyResolver()
        {
            Container = new Container();

            RegisterSingleton<RibbonManager>();
            RegisterSingleton<ImageManager>();
            RegisterSingleton<UIManager>();

            RegisterAllSingleton<LoggingManager>();
            
            RegisterSingleton<SettingsManager>();
            
            RegisterAllSingleton<AccountManager>();
            
            // This is the only transient registration made here, so each resolve of the hierarchy
            // manager gives a new instance.
            RegisterTransient<StorageAccountHierarchyManager>();
            RegisterSingleton<MainKeyboardCommandManager>();
            
            RegisterAllSingleton<QueryManager>();

            // Azure storage context
            RegisterWithAccountContext<IStorageAccountInfoFactory, StorageAccountInfoFactory>();
            RegisterWithAccountContext<IStorageTableManager, StorageTableManager>();
            RegisterWithAccountContext<IStorageAccountManager, StorageAccountManager>();
            
            // Azure development storage context
            RegisterWithAccountContext<IStorageAccountInfoFactory, DevStorageAccountInfoFactory>();
            RegisterWithAccountContext<IStorageTableManager, DevStorageTableManager>();
            RegisterWithAccountContext<IStorageAccountManager, DevStorageAccountManager>();
            
            // SimpleDB context
            RegisterWithAccountContext<IStorageAccountInfoFactory, SimpleDB.StorageAccountInfoFactory>();
            RegisterWithAccountContext<IStorageTableManager, SimpleDB.StorageTableManager>();
            RegisterWithAccountContext<IStorageAccountManager, SimpleDB.StorageAccountManager>();
        }

        private static void RegisterAllSingleton<T>()
        {
            // RegisterMany registers T under the service types it implements, including non-public
            // ones, with singleton reuse.
            const bool nonPublicServiceTypes = true;
            Registrator.RegisterMany<T>(Container, Reuse.Singleton, nonPublicServiceTypes: nonPublicServiceTypes);
        }

        private static void RegisterWithAccountContext<T>()
            where T : IStorageAccountContext
        {
            // Registers T as its own service with transient reuse, unlike the two-type overload,
            // which uses singletons.
            Registrator.Register<T>(Container, Reuse.Transient);
        }

        private static void RegisterWithAccountContext<T, V>()
            where V : T, IStorageAccountContext
        {
            Registrator.Register<T, V>(Container, Reuse.Singleton);
        }

        private static void RegisterInstance<T, V>() where V : T, new()
        {
            // One V is created and registered twice, as T and as its own type V.
            var instance = new V();
            Registrator.RegisterInstance<T>(Container, instance);
            Registrator.RegisterInstance(Container, instance);
        }

        private static void RegisterSingleton<T>()
        {
            Registrator.Register<T, T>(Container, Reuse.Singleton);
        }

        private static void RegisterTransient<T>()
        {
            Registrator.Register<T, T>(Container, Reuse.Transient);
        }

        private static void RegisterSingleton<T, V>()
            where V : T
        {
            Registrator.Register<T, V>(Container, Reuse.Singleton);
        }

        private static void RegisterTransient<T, V>()
            where V : T
        {
            Registrator.Register<T, V>(Container, Reuse.Transient);
        }

        /// <summary>
        /// Per resolver instance: context object, then runtime type, then the stored instance.
        /// </summary>
        private readonly Dictionary<object, Dictionary<Type, object>> m_instanceMap = new Dictionary<object, Dictionary<Type, object>>();

        #region IDependencyResolver implementation

        public T GetInstance<T>()
        {
            try
            {
                // Any resolution error, such as an unregistered type, is caught: reference types
                // come back as null and value types as their default.
                return Container.Resolve<T>();
            }
            catch(Exception)
            {
                return default(T);
            }
        }

        public IEnumerable<T> GetInstances<T>()
        {
            try
            {
                // If ResolveMany throws, the caller gets an empty sequence instead of the
                // exception.
                return Container.ResolveMany<T>();
            }
            catch(Exception)
            {
                return Enumerable.Empty<T>();
            }
        }

        public T Resolve<T>()
        {
            return GetInstance<T>();
        }

        public T Resolve<T>(StorageAccountType type)
            where T : IStorageAccountContext
        {
            var contexts = GetInstances<T>();
            // Returns the first registered implementation whose Type equals the requested one, or
            // default when none matches. Because the storage services are singletons, repeated
            // calls return the same matching object.
            return contexts.Where(x => x.Type == type).FirstOrDefault();
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            return GetInstances<T>();
        }

        public void RegisterInstance(object context, object instance)
        {
            Dictionary<Type,object> instanceList;
            // A null context makes the dictionary throw here.
            if(!m_instanceMap.TryGetValue(context, out instanceList))
            {
                instanceList = new Dictionary<Type, object>();
                m_instanceMap[context] = instanceList;
            }
            // The key is the concrete type, so a second instance of the same type under one
            // context replaces the first. A lookup by interface or base type will not find it.
            instanceList[instance.GetType()] = instance;
        }

        public T GetInstance<T>(object context)
            where T : class
        {
            Dictionary<Type, object> instanceList;
            object instance;
            // Returns null unless both the context and an entry for exactly typeof(T) exist.
            if(m_instanceMap.TryGetValue(context, out instanceList) && instanceList.TryGetValue(typeof(T), out instance))
            {
                return (T)instance;
            }
            return null;
        }

        public void Release(object context)
        {
            // Drops every instance stored for the context; an unknown context is ignored.
            m_instanceMap.Remove(context);
        }

        #endregion
    }
}
