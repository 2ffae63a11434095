using System;
using System.Collections.Generic;
using System.Linq;

namespace TalraRo.Updater
{
    /// <summary>
    /// Gives the updater's classes their shared services.
    /// </summary>
    internal static class IoC
    {
        private static readonly IDependencyResolver resolver = new DependencyResolver();

        public static T Resolve<T>()
        {
            return resolver.Resolve<T>();
        }
    }

    /// <summary>
    /// Creates one instance of each requested class and hands out that instance from then on.
    /// </summary>
    internal class DependencyResolver : IDependencyResolver
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public T Resolve<T>()
        {
            lock (instances)
            {
                object instance;
                if (!instances.TryGetValue(typeof(T), out instance))
                    instances[typeof(T)] = instance = Activator.CreateInstance<T>();
                return (T)instance;
            }
        }

        public IEnumerable<T> ResolveAll<T>()
        {
            lock (instances)
                return instances.Values.OfType<T>().ToList();
        }
    }
}
