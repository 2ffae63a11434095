/*
 * Declares the contracts of an inversion-of-control container: delegates for compiled factories
 * and selectors, option enums, and interfaces for registering, resolving, reusing and scoping
 * services. IContainer combines IRegistrator, IResolver and IDisposable. It adds lookups for
 * service, wrapper and decorator factories, an expression cache keyed by factory ID, and a store
 * for state items that factories need. Reuse and scopes are linked through int IDs: both IReuse
 * and IScope map an ID through GetScopedItemIdOrSelf, and IScope.GetOrAdd stores values under that
 * ID. An ITuple interface is also declared in the System namespace.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Text;

namespace DryIoc
{
    /// <summary>
    /// Signature of a compiled factory: it receives an object[] state of the same shape as
    /// IContainer.ResolutionStateCache, the resolver context and the current scope, and returns the
    /// service as object.
    /// </summary>
    public delegate object FactoryDelegate(object[] state, IResolverContext r, IScope scope);

    public interface IResolverContext
    {
        IResolver Resolver { get; }
        IScopeAccess Scopes { get; }
    }

    public delegate FactoryMethod FactoryMethodSelector(Request request);

    /// <summary>
    /// The selector takes the request and returns a function, so the mapping of each constructor
    /// parameter to its service info can differ from one request to the next.
    /// </summary>
    public delegate Func<ParameterInfo, ParameterServiceInfo> ParameterSelector(Request request);

    public delegate IEnumerable<PropertyOrFieldServiceInfo> PropertiesAndFieldsSelector(Request request);

    public enum ResolveManyBehavior { AsLazyEnumerable, AsFixedArray }

    public enum IfUnresolved { Throw, ReturnDefault }

    public enum FactoryType { Service, Decorator, Wrapper }

    public enum IfAlreadyRegistered { AppendNotKeyed, Throw, Keep, Replace }

    public interface IContainer : IRegistrator, IResolver, IDisposable
    {
        ContainerWeakRef ContainerWeakRef { get; }

        Rules Rules { get; }

        Request EmptyRequest { get; }

        object[] ResolutionStateCache { get; }

        /// <summary>
        /// Every configuration method below returns an IContainer, so callers must keep using the
        /// returned container to see the changed rules, scope context, cache or registrations.
        /// </summary>
        IContainer With(Func<Rules, Rules> configure = null, IScopeContext scopeContext = null);

        IContainer WithNoMoreRegisrationAllowed(bool ignoreInsteadOfThrow = false);

        IContainer WithoutCache();

        IContainer WithoutSingletonsAndCache();

        IContainer WithRegistrationsCopy(bool preserveCache = false);

        IScopeContext ScopeContext { get; }

        IContainer OpenScope(object name = null, Func<Rules, Rules> configure = null);

        IContainer CreateFacade();

        Factory ResolveFactory(Request request);

        Factory GetServiceFactoryOrDefault(Request request);

        IEnumerable<KV<object, Factory>> GetAllServiceFactories(Type serviceType, bool bothClosedAndOpenGenerics = false);

        Factory GetWrapperFactoryOrDefault(Type serviceType);

        Factory[] GetDecoratorFactoriesOrDefault(Type serviceType);

        Expression GetDecoratorExpressionOrDefault(Request request);

        object InjectPropertiesAndFields(object instance, PropertiesAndFieldsSelector propertiesAndFields);

        Type GetWrappedType(Type serviceType, Type requiredServiceType);

        void CacheFactoryExpression(int factoryID, Expression factoryExpression);

        Expression GetCachedFactoryExpressionOrDefault(int factoryID);

        /// <summary>
        /// Two forms of one store: GetOrAddStateItem returns an int for the item, while
        /// GetOrAddStateItemExpression returns an Expression for use in compiled factories;
        /// itemType and throwIfStateRequired are optional.
        /// </summary>
        Expression GetOrAddStateItemExpression(object item, Type itemType = null, bool throwIfStateRequired = false);

        int GetOrAddStateItem(object item);
    }

    public interface IServiceInfo
    {
        Type ServiceType { get; }

        ServiceDetails Details { get; }

        IServiceInfo Create(Type serviceType, ServiceDetails details);
    }

    public interface IRegistrator
    {
        IEnumerable<ServiceRegistrationInfo> GetServiceRegistrations();

        void Register(Factory factory, Type serviceType, object serviceKey, IfAlreadyRegistered ifAlreadyRegistered, bool isStaticallyChecked);

        bool IsRegistered(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);

        void Unregister(Type serviceType, object serviceKey, FactoryType factoryType, Func<Factory, bool> condition);
    }

    public interface IResolver
    {
        object Resolve(Type serviceType, bool ifUnresolvedReturnDefault);

        /// <summary>
        /// The full overload adds service key, required service type, parent request info and
        /// scope; the two-argument form only takes the type and whether to return default when
        /// unresolved.
        /// </summary>
        object Resolve(Type serviceType, object serviceKey, bool ifUnresolvedReturnDefault, Type requiredServiceType, RequestInfo preResolveParent, IScope scope);

        IEnumerable<object> ResolveMany(Type serviceType, object serviceKey, Type requiredServiceType, object compositeParentKey, Type compositeParentRequiredType, RequestInfo preResolveParent, IScope scope);
    }

    public interface IReuse
    {
        int Lifespan { get; }

        IScope GetScopeOrDefault(Request request);

        Expression GetScopeExpression(Request request);

        int GetScopedItemIdOrSelf(int factoryID, Request request);
    }

    public delegate object CreateScopedValue();

    public delegate IScope SetCurrentScopeHandler(IScope oldScope);

    public interface IScopeAccess
    {
        IScope SingletonScope { get; }

        IScope GetCurrentScope();

        IScope GetCurrentNamedScope(object name, bool throwIfNotFound);

        /// <summary>
        /// The scope is passed by ref, so the method can assign a newly created scope back to the
        /// caller's variable.
        /// </summary>
        IScope GetOrCreateResolutionScope(ref IScope scope, Type serviceType, object serviceKey);

        IScope GetMatchingResolutionScope(IScope scope, Type assignableFromServiceType, object serviceKey,
            bool outermost, bool throwIfNotFound);
    }

    public interface IScopeContext : IDisposable
    {
        string RootScopeName { get; }

        IScope GetCurrentOrDefault();

        IScope SetCurrent(SetCurrentScopeHandler setCurrentScope);
    }

    public interface IScope : IDisposable
    {
        IScope Parent { get; }

        object Name { get; }

        /// <summary>
        /// Takes a CreateScopedValue delegate instead of a ready value, so the value only has to be
        /// built when the ID has no stored item.
        /// </summary>
        object GetOrAdd(int id, CreateScopedValue createValue);

        void SetOrAdd(int id, object item);

        int GetScopedItemIdOrSelf(int externalId);
    }

    public enum ErrorCheck
    {
        Unspecified,
        InvalidCondition,
        IsNull,
        IsNotOfType,
        TypeIsNotOfType,
        OperationThrows
    }

    /// <summary>
    /// Combines the stored value with an incoming one and returns the value to keep.
    /// </summary>
    public delegate V Update<V>(V oldValue, V newValue);

    public interface IConcreteFactoryGenerator
    {
        /// <summary>
        /// Generated reflection factories are keyed by a pair of a Type and an object.
        /// </summary>
        ImTreeMap<KV<Type, object>, ReflectionFactory> GeneratedFactories { get; }

        Factory GetGeneratedFactoryOrDefault(Request request);
    }
}

namespace System
{
    public interface ITuple
    {
        int Size { get; }

        string ToString(System.Text.StringBuilder sb);

        int GetHashCode(System.Collections.IEqualityComparer comparer);
    }
}
