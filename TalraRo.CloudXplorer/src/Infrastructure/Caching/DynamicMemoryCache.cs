/*
 * Exported through MEF as the ICache implementation, wrapping one named System.Runtime.Caching
 * MemoryCache. Initialize must run first. Until it has, or if creating the cache threw, every
 * lookup reports a miss and every write or removal does nothing. Null or empty keys are treated
 * the same way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.Caching;
using TalraRo.CloudXplorer.Common.Caching;

namespace TalraRo.CloudXplorer.Infrastructure.Caching
{
    [Export(typeof(ICache))]
    internal class DynamicMemoryCache : ICache
    {
        /// <summary>
        /// Null before Initialize runs and after a failed creation, and every member checks for
        /// that.
        /// </summary>
        private MemoryCache m_cache;

        public void Initialize()
        {
            try
            {
                m_cache = new MemoryCache("CloudXplorer");
            }
            catch (Exception)
            {
                m_cache = null;
            }
        }

        public bool Contains(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;

            return m_cache != null && m_cache.Contains(key);
        }

        public T Get<T>(string key)
        {
            if (string.IsNullOrEmpty(key)) return default(T);

            if (m_cache != null)
            {
                return (T)m_cache.Get(key);
            }

            return default(T);
        }

        public bool TryGet<T>(string key, out T value)
        {
            if (string.IsNullOrEmpty(key) || !Contains(key))
            {
                value = default(T);
                return false;
            }

            value = Get<T>(key);
            // A stored value equal to default(T), such as null or 0, makes this return false even
            // though the key exists.
            return !Equals(value, default(T));
        }

        public void Set<T>(string key, T value, TimeSpan slidingExpiration)
        {
            if (m_cache != null && !string.IsNullOrEmpty(key))
            {
                // The span is added to the current UTC time once, giving a fixed expiry. An entry
                // set at time t with a 5-minute span expires at t plus 5 minutes, however often it
                // is read.
                m_cache.Set(key, value, new DateTimeOffset(System.DateTime.UtcNow.Add(slidingExpiration)));
            }
        }

        public void Remove(string key)
        {
            if (m_cache != null && !string.IsNullOrEmpty(key))
            {
                m_cache.Remove(key);
            }
        }

        public void RemoveWithPrefix(string prefix)
        {
            if (m_cache != null)
            {
                foreach (KeyValuePair<string, object> pair in m_cache)
                {
                    // A null or empty prefix matches every key, which is how Clear empties the
                    // whole cache.
                    if (string.IsNullOrEmpty(prefix) || pair.Key.StartsWith(prefix))
                    {
                        m_cache.Remove(pair.Key);
                    }
                }
            }
        }

        public void Clear()
        {
            RemoveWithPrefix(null);
        }
    }
}
