/*
 * Exposes a static cache that forwards each call to the ICache resolved from IoC at the moment of
 * the call. Every method wraps that call in a catch-all, so a resolution or cache failure never
 * reaches the caller: reads report a miss, and writes or removals silently do nothing.
 */
using System;
using System.Diagnostics;

namespace TalraRo.CloudXplorer.Common.Caching
{
    public static class Cache
    {
        /// <summary>
        /// No ICache instance is held here; the container is queried on every access, so each
        /// member uses whatever IoC returns at that time.
        /// </summary>
        private static ICache InternalCache
        {
            [DebuggerStepThrough]
            get { return IoC.Resolve<ICache>(); }
        }

        public static void Clear()
        {
            try
            {
                InternalCache.Clear();
            }
            catch (Exception)
            {
            }
        }

        public static void RemoveWithPrefix(string prefix)
        {
            try
            {
                InternalCache.RemoveWithPrefix(prefix);
            }
            catch (Exception)
            {
            }
        }

        [DebuggerStepThrough]
        public static bool Contains(string key)
        {
            try
            {
                return InternalCache.Contains(key);
            }
            catch (Exception)
            {
                // Any failure, including failure to resolve the cache, reads as an absent key.
                return false;
            }
        }

        [DebuggerStepThrough]
        public static T Get<T>(string key)
        {
            try
            {
                return InternalCache.Get<T>(key);
            }
            catch (Exception)
            {
                // A failure cannot be told apart from a stored default such as null or 0; TryGet
                // separates the two.
                return default(T);
            }
        }

        [DebuggerStepThrough]
        public static bool TryGet<T>(string key, out T value)
        {
            try
            {
                return InternalCache.TryGet(key, out value);
            }
            catch (Exception)
            {
                // The out parameter must be assigned on this path too before returning.
                value = default(T);
                return false;
            }
        }

        [DebuggerStepThrough]
        public static void Set<T>(string key, T value, TimeSpan slidingExpiration)
        {
            try
            {
                InternalCache.Set(key, value, slidingExpiration);
            }
            catch (Exception)
            {
            }
        }

        [DebuggerStepThrough]
        public static void Remove(string key)
        {
            try
            {
                InternalCache.Remove(key);
            }
            catch (Exception)
            {
            }
        }
    }
}
