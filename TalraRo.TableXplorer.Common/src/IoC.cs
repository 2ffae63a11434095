using System;
using System.Collections.Generic;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// Static front over the resolver the program installs at start.
    /// </summary>
    public static class IoC
    {
        private static IDependencyResolver s_resolver;

        public static void InitializeWith(IDependencyResolver resolver)
        {
            if (resolver == null)
            {
                throw new ArgumentNullException("resolver");
            }
            s_resolver = resolver;
        }

        public static T Resolve<T>()
        {
            return s_resolver.Resolve<T>();
        }

        public static T Resolve<T>(StorageAccountType type) where T : IStorageAccountContext
        {
            return s_resolver.Resolve<T>(type);
        }

        public static IEnumerable<T> ResolveAll<T>()
        {
            return s_resolver.ResolveAll<T>();
        }

        public static void RegisterInstance(object context, object instance)
        {
            s_resolver.RegisterInstance(context, instance);
        }

        public static T GetInstance<T>(object context) where T : class
        {
            return s_resolver.GetInstance<T>(context);
        }

        public static void Release(object context)
        {
            s_resolver.Release(context);
        }
    }
}
