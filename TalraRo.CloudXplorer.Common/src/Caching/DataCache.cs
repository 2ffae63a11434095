/*
 * Keeps byte buffers for blocks of cloud items in one process-wide dictionary keyed by item, block
 * number and a caller-supplied state value. Set stores a buffer together with the item's current
 * size and last-modified time; Get returns it only while both still match and refreshes its access
 * time. A thread-pool wait with a one-minute timeout evicts entries not read within the last
 * minute, and every dictionary access takes the same lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Caching
{
    public class DataCache
    {
        private static readonly TimeSpan _cacheInterval = TimeSpan.FromMinutes(1);

        private static readonly ManualResetEventSlim _event = new ManualResetEventSlim();

        /// <summary>
        /// Static field initializers run before this body, so _lockObj and _cache, declared further
        /// down, already exist when the callback is registered.
        /// </summary>
        static DataCache()
        {
            // Use an event as a delay to control purging.
            ThreadPool.RegisterWaitForSingleObject(_event.WaitHandle, (state, timedOut) =>
            {
                // The event was explicitly signaled.
                if (!timedOut)
                {
                    return;
                }

                lock (_lockObj)
                {
                    // Keys are copied first, because removing entries while enumerating the
                    // dictionary itself would throw.
                    foreach (var item in _cache.Keys.ToList())
                    {
                        // With a purge at 10:00:00, an entry last read at 09:58:30 is removed,
                        // while one read at 09:59:30 stays.
                        if (_cache[item].LastAccessed < (DateTime.UtcNow.Add(-_cacheInterval)))
                        {
                            _cache.Remove(item);
                        }
                    }
                }
            },
            null, TimeSpan.FromMinutes(1), false);
        }

        /// <summary>
        /// Signalling the event makes the callback return without purging.
        /// </summary>
        public static void Reset()
        {
            _event.Set();
        }

        private static readonly object _lockObj = new object();

        private static readonly Dictionary<Tuple<ICloudItem, long, long>, DataCacheItem>
            _cache = new Dictionary<Tuple<ICloudItem, long, long>, DataCacheItem>();

        public static void Set(ICloudItem item, long blockNum, long state, byte[] buffer)
        {
            lock (_lockObj)
            {
                var dataCacheItem = new DataCacheItem(item, blockNum)
                {
                    Size = item.Size,
                    LastModified = item.LastModifiedUtc,
                    LastAccessed = DateTime.UtcNow,
                    Buffer = buffer
                };
                // The indexer replaces any buffer already stored under the same item, block and
                // state.
                _cache[Tuple.Create(item, blockNum, state)] = dataCacheItem;
            }
        }

        public static byte[] Get(ICloudItem item, long blockNum, long state)
        {
            lock (_lockObj)
            {
                DataCacheItem cacheItem;
                if (_cache.TryGetValue(Tuple.Create(item, blockNum, state), out cacheItem))
                {
                    // A size or modification-time mismatch means the item changed after caching;
                    // null is returned and the stale entry is left for the purge.
                    if ((cacheItem.Size == item.Size) && (cacheItem.LastModified == item.LastModifiedUtc))
                    {
                        cacheItem.LastAccessed = DateTime.UtcNow;
                        return cacheItem.Buffer;
                    }
                }
                return null;
            }
        }
    }
}
