using System;

namespace TalraRo.CloudXplorer.Common.Caching
{
	public interface ICache
	{
		void Initialize();

		bool Contains(string key);

		T Get<T>(string key);

		bool TryGet<T>(string key, out T value);

		void Set<T>(string key, T value, TimeSpan slidingExpiration);

		void Remove(string key);

		void RemoveWithPrefix(string prefix);

		void Clear();
	}
}
