using System;
using System.Collections;
using System.Collections.Generic;

namespace Autofac
{
	/// <summary>
	/// Defines a component context with specified lifetime.
	/// </summary>
	public interface IContainer : IDisposable, IContext
	{
		/// <summary>
		/// Creates a new inner/sub container.
		/// </summary>
		/// <returns>A new inner/sub container.</returns>
		IContainer				CreateInnerContainer();

		/// <summary>
		/// Adds a component registration to the container.
		/// </summary>
		/// <param name="registration">The component registration.</param>
		void					RegisterComponent(Registration registration);

		/// <summary>
		/// Adds a registration source to the container.
		/// </summary>
		/// <param name="source">The registration source.</param>
		void					AddRegistrationSource(IRegistrationSource source);

		/// <summary>
		/// Responsible for disposal of instances that exist in this lifetime scope.
		/// </summary>
		Disposer				Disposer { get; }

		/// <summary>
		/// Gets the container in which this container was created.
		/// </summary>
		IContainer				OuterContainer { get; }

		/// <summary>
		/// Gets a list of all the component registrations in the container.
		/// </summary>
		IEnumerable<Registration>	ComponentRegistrations { get; }

		/// <summary>
		/// Event emitted when a new component is registered.
		/// </summary>
		event EventHandler<RegistrationEventArgs>	ComponentRegistered;

		/// <summary>
		/// Tries to get the default registration for a service.
		/// </summary>
		/// <param name="service">The service to retrieve the registration for.</param>
		/// <param name="registration">The default registration, if one exists.</param>
		/// <returns>True if a registration exists for the service.</returns>
		bool					TryGetDefaultRegistrationFor(Service service, out Registration registration);

		/// <summary>
		/// Tags a context for future reference.
		/// </summary>
		/// <typeparam name="T">The tag type.</typeparam>
		/// <param name="tag">The tag value.</param>
		void					TagWith<T>(T tag);
	}
	
	/// <summary>
	/// Represents the API used for dependency injection.
	/// </summary>
	public interface IContext
	{
		#region Resolve

		/// <summary>
		/// Resolve an instance of the provided type from the context.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		TService				Resolve<TService>(params Parameter[] parameters);

		/// <summary>
		/// Resolve an instance of the provided type from the context.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="serviceName">The service name.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		TService				Resolve<TService>(string serviceName, params Parameter[] parameters);

		/// <summary>
		/// Resolve an instance of the service from the context.
		/// </summary>
		/// <param name="serviceType">The service type.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		object					Resolve(Type serviceType, params Parameter[] parameters);

		/// <summary>
		/// Resolve an instance of the service from the context.
		/// </summary>
		/// <param name="serviceName">The service name.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		object					Resolve(string serviceName, params Parameter[] parameters);

		/// <summary>
		/// Resolve an instance of the service from the context.
		/// </summary>
		/// <param name="service">The service that was previously registered with the context.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		object					Resolve(Service service, params Parameter[] parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="instance">An instance of <typeparamref name="TService"/>.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve<TService>(out TService instance, params Parameter[] parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <param name="serviceType">The type of service to retrieve.</param>
		/// <param name="instance">An instance of <paramref name="serviceType"/>.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve(Type serviceType, out object instance, params Parameter[] parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <param name="componentName">The name of the service to retrieve.</param>
		/// <param name="instance">An instance of the component with name <paramref name="componentName"/>.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve(string componentName, out object instance, params Parameter[] parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <param name="service">The service to retrieve.</param>
		/// <param name="instance">An instance of the service.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve(Service service, out object instance, params Parameter[] parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.  When this
		/// call is used, if the service is not registered an exception is not thrown,
		/// and instead the default value of <typeparamref name="TService"/> is returned.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Either an instance of <typeparamref name="TService"/> or the default value.</returns>
		TService				ResolveOptional<TService>(params Parameter[] parameters);

		/// <summary>
		/// Resolve an instance of the provided type from the context.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		TService				Resolve<TService>(IEnumerable<Parameter> parameters);

		/// <summary>
		/// Resolve an instance of the provided type from the context.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="serviceName">The service name.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		TService				Resolve<TService>(string serviceName, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Resolve an instance of the service from the context.
		/// </summary>
		/// <param name="serviceType">The service type.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		object					Resolve(Type serviceType, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Resolve an instance of the service from the context.
		/// </summary>
		/// <param name="serviceName">The service name.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		object					Resolve(string serviceName, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Resolve an instance of the service from the context.
		/// </summary>
		/// <param name="service">The service that was previously registered with the context.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Frozen instance.</returns>
		object					Resolve(Service service, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="instance">An instance of <typeparamref name="TService"/>.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve<TService>(out TService instance, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <param name="serviceType">The type of service to retrieve.</param>
		/// <param name="instance">An instance of <paramref name="serviceType"/>.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve(Type serviceType, out object instance, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <param name="componentName">The name of the service to retrieve.</param>
		/// <param name="instance">An instance of the component with name <paramref name="componentName"/>.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve(string componentName, out object instance, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.
		/// </summary>
		/// <param name="service">The service to retrieve.</param>
		/// <param name="instance">An instance of the service.</param>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns><b>True</b> if the resolve succeeded, and as a result the instance parameter can be used.</returns>
		bool					TryResolve(Service service, out object instance, IEnumerable<Parameter> parameters);

		/// <summary>
		/// Try to resolve an instance of the service from the context.  When this
		/// call is used, if the service is not registered an exception is not thrown,
		/// and instead the default value of <typeparamref name="TService"/> is returned.
		/// </summary>
		/// <typeparam name="TService">The service type.</typeparam>
		/// <param name="parameters">Any additional parameters for the registration.</param>
		/// <returns>Either an instance of <typeparamref name="TService"/> or the default value.</returns>
		TService				ResolveOptional<TService>(IEnumerable<Parameter> parameters);
		
		#endregion
		
		/// <summary>
		/// Checks whether a specific service type is registered.
		/// </summary>
		/// <param name="serviceType">The <see cref="Type"/> of the service.</param>
		/// <returns>True if such a service is registered.</returns>
		bool					IsRegistered(Type serviceType);

		/// <summary>
		/// Checks whether a service is registered under a specific name.
		/// </summary>
		/// <param name="serviceName">The service name.</param>
		/// <returns>True if such a service is registered.</returns>
		bool					IsRegistered(string serviceName);

		/// <summary>
		/// Checks whether a service registration exists in context.
		/// </summary>
		/// <param name="service">A service to check.</param>
		/// <returns>True if such a service is registered.</returns>
		bool					IsRegistered(Service service);

		/// <summary>
		/// Checks whether a specific service type is registered.
		/// </summary>
		/// <returns>True if such a service is registered.</returns>
		bool					IsRegistered<TService>();

		/// <summary>
		/// Initialise all the injectable properties of the instance provided from the context.
		/// </summary>
		/// <typeparam name="T">The injection service type.</typeparam>
		/// <param name="instance">An instance to inject.</param>
		/// <returns>Returns <paramref name="instance"/>.</returns>
		T						InjectProperties<T>(T instance);

		/// <summary>
		/// Initialise all the injectable properties on the instance provided, where
		/// these properties have not been set yet.
		/// </summary>
		/// <typeparam name="T">The instance type.</typeparam>
		/// <param name="instance">An instance to inject.</param>
		/// <returns>Returns <paramref name="instance"/>.</returns>
		T						InjectUnsetProperties<T>(T instance);
	}
}
