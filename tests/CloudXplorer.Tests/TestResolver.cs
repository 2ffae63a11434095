using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace CloudXplorer.Tests
{
	/// <summary>Hands the IoC front the instances a test registers.</summary>
	internal class TestResolver : IDependencyResolver
	{
		private readonly List<object> instances = new List<object>();

		public static TestResolver Install(params object[] instances)
		{
			var resolver = new TestResolver();
			resolver.instances.AddRange(instances);
			IoC.InitializeWith(resolver);
			return resolver;
		}

		public T Resolve<T>()
		{
			var found = instances.OfType<T>().ToList();
			if (found.Count != 1)
				throw new InvalidOperationException("No single export of " + typeof(T));
			return found[0];
		}

		public T Resolve<T>(StorageAccountType type)
		{
			return Resolve<T>();
		}

		public IEnumerable<T> ResolveAll<T>()
		{
			return instances.OfType<T>().ToList();
		}
	}
}
