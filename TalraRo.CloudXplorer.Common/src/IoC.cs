using System;
using System.Collections.Generic;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common
{
	/// <summary>
	/// Static front over the program's dependency resolver, set once at start by InitializeWith.
	/// </summary>
	public static class IoC
	{
		private static IDependencyResolver resolver;

		public static void InitializeWith(IDependencyResolver dependencyResolver)
		{
			resolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
		}

		public static T Resolve<T>()
		{
			return resolver.Resolve<T>();
		}

		/// <summary>Resolves the implementation exported for the given account type.</summary>
		public static T Resolve<T>(StorageAccountType type)
		{
			return resolver.Resolve<T>(type);
		}

		public static IEnumerable<T> ResolveAll<T>()
		{
			return resolver.ResolveAll<T>();
		}
	}
}
