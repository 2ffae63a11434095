// Stand-in for the DryIoc container (no registry serves DryIoc here), written on the interfaces in
// TalraRo.TableXplorer/src/DryIoc: registrations of reflection and instance factories, singleton and
// transient reuse, Resolve and ResolveMany.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;

namespace DryIoc
{
    public static class Ref
    {
        /// <summary>
        /// Replaces the value with getNewValue(old) atomically, retrying when another thread
        /// changed it first; returns the old value.
        /// </summary>
        public static T Swap<T>(ref T value, Func<T, T> getNewValue) where T : class
        {
            while (true)
            {
                var oldValue = value;
                var newValue = getNewValue(oldValue);
                if (Interlocked.CompareExchange(ref value, newValue, oldValue) == oldValue)
                {
                    return oldValue;
                }
            }
        }
    }

    public sealed class KV<K, V>
    {
        public KV(K key, V value)
        {
            Key = key;
            Value = value;
        }

        public K Key { get; private set; }
        public V Value { get; private set; }
    }

    public class ContainerException : InvalidOperationException
    {
        public ContainerException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// What is being resolved, and by which container.
    /// </summary>
    public sealed class Request
    {
        public Request(Container container, Type serviceType)
        {
            Container = container;
            ServiceType = serviceType;
        }

        public Container Container { get; private set; }
        public Type ServiceType { get; private set; }
    }

    // Parts of DryIoc's interfaces that this container does not use.
    public sealed class RequestInfo { }
    public sealed class Rules { }
    public sealed class ContainerWeakRef { }
    public sealed class ServiceDetails { }
    public sealed class FactoryMethod { }
    public sealed class ParameterServiceInfo { }
    public sealed class PropertyOrFieldServiceInfo { }
    public sealed class ImTreeMap<K, V> { }

    public struct ServiceRegistrationInfo
    {
        public Type ServiceType;
        public object OptionalServiceKey;
        public Factory Factory;
    }

    public abstract class Factory
    {
        private static int s_lastFactoryID;

        protected Factory(IReuse reuse)
        {
            FactoryID = Interlocked.Increment(ref s_lastFactoryID);
            Reuse = reuse;
        }

        public int FactoryID { get; private set; }
        public IReuse Reuse { get; private set; }
        public abstract Type ImplementationType { get; }

        public abstract object CreateInstance(Container container);
    }

    /// <summary>
    /// Creates the implementation through its public constructor with the most parameters, each
    /// resolved from the container.
    /// </summary>
    public sealed class ReflectionFactory : Factory
    {
        private readonly Type m_implementationType;

        public ReflectionFactory(Type implementationType, IReuse reuse = null) : base(reuse)
        {
            m_implementationType = implementationType;
        }

        public override Type ImplementationType
        {
            get { return m_implementationType; }
        }

        public override object CreateInstance(Container container)
        {
            var constructor = m_implementationType.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw new ContainerException("No public constructor in " + m_implementationType);
            }
            var args = constructor.GetParameters().Select(p => container.Resolve(p.ParameterType, false)).ToArray();
            return constructor.Invoke(args);
        }
    }

    public sealed class InstanceFactory : Factory
    {
        private readonly object m_instance;

        public InstanceFactory(object instance) : base(null)
        {
            m_instance = instance;
        }

        public override Type ImplementationType
        {
            get { return m_instance == null ? typeof(object) : m_instance.GetType(); }
        }

        public override object CreateInstance(Container container)
        {
            return m_instance;
        }
    }

    /// <summary>
    /// Items by id, each created once on first request.
    /// </summary>
    public sealed class Scope : IScope
    {
        private readonly Dictionary<int, object> m_items = new Dictionary<int, object>();

        public Scope(IScope parent = null, object name = null)
        {
            Parent = parent;
            Name = name;
        }

        public IScope Parent { get; private set; }
        public object Name { get; private set; }

        public object GetOrAdd(int id, CreateScopedValue createValue)
        {
            lock (m_items)
            {
                object item;
                if (!m_items.TryGetValue(id, out item))
                {
                    item = createValue();
                    m_items[id] = item;
                }
                return item;
            }
        }

        public void SetOrAdd(int id, object item)
        {
            lock (m_items)
            {
                m_items[id] = item;
            }
        }

        public int GetScopedItemIdOrSelf(int externalId)
        {
            return externalId;
        }

        public void Dispose()
        {
            lock (m_items)
            {
                foreach (var disposable in m_items.Values.OfType<IDisposable>())
                {
                    disposable.Dispose();
                }
                m_items.Clear();
            }
        }
    }

    public static class Reuse
    {
        /// <summary>One instance per factory, kept in the container's singleton scope.</summary>
        public static readonly IReuse Singleton = new SingletonReuse();

        /// <summary>A new instance on every resolution.</summary>
        public static readonly IReuse Transient = null;

        private sealed class SingletonReuse : IReuse
        {
            public int Lifespan
            {
                get { return 1000; }
            }

            public IScope GetScopeOrDefault(Request request)
            {
                return request.Container.SingletonScope;
            }

            public Expression GetScopeExpression(Request request)
            {
                return Expression.Constant(request.Container.SingletonScope, typeof(IScope));
            }

            public int GetScopedItemIdOrSelf(int factoryID, Request request)
            {
                return factoryID;
            }
        }
    }

    public sealed class Container : IRegistrator, IResolver, IDisposable
    {
        private Dictionary<Type, List<KV<object, Factory>>> m_registrations = new Dictionary<Type, List<KV<object, Factory>>>();

        public Container()
        {
            SingletonScope = new Scope(name: "Singleton");
        }

        public IScope SingletonScope { get; private set; }

        public IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations()
        {
            return m_registrations.SelectMany(r => r.Value.Select(kv => new ServiceRegistrationInfo { ServiceType = r.Key, OptionalServiceKey = kv.Key, Factory = kv.Value }));
        }

        public void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered ifAlreadyRegistered, bool isStaticallyChecked)
        {
            if (!isStaticallyChecked && !serviceType.IsAssignableFrom(factory.ImplementationType))
            {
                throw new ContainerException(factory.ImplementationType + " is not " + serviceType);
            }
            Ref.Swap(ref m_registrations, registrations =>
            {
                var copy = new Dictionary<Type, List<KV<object, Factory>>>(registrations);
                List<KV<object, Factory>> factories;
                factories = copy.TryGetValue(serviceType, out factories) ? new List<KV<object, Factory>>(factories) : new List<KV<object, Factory>>();
                var existing = factories.FindIndex(kv => Equals(kv.Key, serviceKey));
                if (existing >= 0 && (serviceKey != null || ifAlreadyRegistered != IfAlreadyRegistered.AppendNotKeyed))
                {
                    switch (ifAlreadyRegistered)
                    {
                        case IfAlreadyRegistered.Keep:
                            return registrations;
                        case IfAlreadyRegistered.Replace:
                            factories.RemoveAll(kv => Equals(kv.Key, serviceKey));
                            break;
                        default:
                            throw new ContainerException(serviceType + " is already registered.");
                    }
                }
                factories.Add(new KV<object, Factory>(serviceKey, factory));
                copy[serviceType] = factories;
                return copy;
            });
        }

        public bool IsRegistered(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition)
        {
            return GetFactories(serviceType).Any(kv => (serviceKey == null || Equals(kv.Key, serviceKey)) && (condition == null || condition(kv.Value)));
        }

        public void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition)
        {
            Ref.Swap(ref m_registrations, registrations =>
            {
                var copy = new Dictionary<Type, List<KV<object, Factory>>>(registrations);
                List<KV<object, Factory>> factories;
                if (copy.TryGetValue(serviceType, out factories))
                {
                    copy[serviceType] = factories.Where(kv => !((serviceKey == null || Equals(kv.Key, serviceKey)) && (condition == null || condition(kv.Value)))).ToList();
                }
                return copy;
            });
        }

        public object Resolve(Type serviceType, bool ifUnresolvedReturnDefault)
        {
            return Resolve(serviceType, null, ifUnresolvedReturnDefault, null, null, null);
        }

        /// <summary>
        /// Resolves the one registration of the service (under the key, when given); none, or
        /// several defaults, is an error unless ifUnresolvedReturnDefault.
        /// </summary>
        public object Resolve(Type serviceType, object serviceKey, bool ifUnresolvedReturnDefault, Type requiredServiceType, RequestInfo preResolveParent, IScope scope)
        {
            var factories = GetFactories(requiredServiceType ?? serviceType).Where(kv => Equals(kv.Key, serviceKey)).ToList();
            if (factories.Count != 1)
            {
                if (ifUnresolvedReturnDefault)
                {
                    return null;
                }
                throw new ContainerException(factories.Count == 0
                    ? "Unable to resolve " + serviceType + ": it is not registered."
                    : "Unable to resolve " + serviceType + ": it has " + factories.Count + " default registrations.");
            }
            return CreateInstance(factories[0].Value, serviceType);
        }

        public IEnumerable<object> ResolveMany(Type serviceType, object serviceKey, Type requiredServiceType, object compositeParentKey, Type compositeParentRequiredType, RequestInfo preResolveParent, IScope scope)
        {
            return GetFactories(requiredServiceType ?? serviceType)
                .Where(kv => serviceKey == null || Equals(kv.Key, serviceKey))
                .Select(kv => CreateInstance(kv.Value, serviceType))
                .ToArray();
        }

        public void Dispose()
        {
            SingletonScope.Dispose();
        }

        private IEnumerable<KV<object, Factory>> GetFactories(Type serviceType)
        {
            List<KV<object, Factory>> factories;
            return m_registrations.TryGetValue(serviceType, out factories) ? factories : Enumerable.Empty<KV<object, Factory>>();
        }

        private object CreateInstance(Factory factory, Type serviceType)
        {
            if (factory.Reuse == null)
            {
                return factory.CreateInstance(this);
            }
            var request = new Request(this, serviceType);
            var scope = factory.Reuse.GetScopeOrDefault(request);
            return scope == null
                ? factory.CreateInstance(this)
                : scope.GetOrAdd(factory.Reuse.GetScopedItemIdOrSelf(factory.FactoryID, request), () => factory.CreateInstance(this));
        }
    }

    public static class Registrator
    {
        public static void Register<TService, TImplementation>(this IRegistrator registrator, IReuse reuse = null)
            where TImplementation : TService
        {
            registrator.Register(new ReflectionFactory(typeof(TImplementation), reuse), typeof(TService), null, IfAlreadyRegistered.AppendNotKeyed, true);
        }

        public static void Register<TService>(this IRegistrator registrator, IReuse reuse = null)
        {
            Register<TService, TService>(registrator, reuse);
        }

        /// <summary>
        /// Registers one factory (so one singleton) under the implementation type, its base classes
        /// and its interfaces, leaving out object and IDisposable, and the non-public ones unless
        /// nonPublicServiceTypes.
        /// </summary>
        public static void RegisterMany<TImplementation>(this IRegistrator registrator, IReuse reuse = null, bool nonPublicServiceTypes = false)
        {
            var implementationType = typeof(TImplementation);
            var factory = new ReflectionFactory(implementationType, reuse);
            var serviceTypes = new List<Type>();
            for (var type = implementationType; type != null && type != typeof(object); type = type.BaseType)
            {
                serviceTypes.Add(type);
            }
            serviceTypes.AddRange(implementationType.GetInterfaces());
            foreach (var serviceType in serviceTypes)
            {
                if (serviceType == typeof(IDisposable) || (!nonPublicServiceTypes && !(serviceType.IsPublic || serviceType.IsNestedPublic)))
                {
                    continue;
                }
                registrator.Register(factory, serviceType, null, IfAlreadyRegistered.AppendNotKeyed, true);
            }
        }

        public static void RegisterInstance<TService>(this IRegistrator registrator, TService instance)
        {
            registrator.Register(new InstanceFactory(instance), typeof(TService), null, IfAlreadyRegistered.AppendNotKeyed, true);
        }
    }

    public static class Resolver
    {
        public static TService Resolve<TService>(this IResolver resolver)
        {
            return (TService)resolver.Resolve(typeof(TService), false);
        }

        public static IEnumerable<TService> ResolveMany<TService>(this IResolver resolver)
        {
            return resolver.ResolveMany(typeof(TService), null, null, null, null, null, null).Cast<TService>();
        }
    }
}
