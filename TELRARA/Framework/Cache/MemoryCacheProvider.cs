using System.Collections.Concurrent;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Cache
{
    /// <summary>
    /// Cache provider that keeps its caches in the memory of the process: one cache per cache id,
    /// the same instance each time the id is asked for.
    /// </summary>
    public class MemoryCacheProvider : ICacheProvider
    {
        /// <summary>
        /// Holds one cache per id for the life of the provider. Caches are never removed, only
        /// emptied.
        /// </summary>
        private readonly ConcurrentDictionary<string, MemoryCache> caches = new ConcurrentDictionary<string, MemoryCache>();

        public ICache BuildCache(string cacheId, IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullString(cacheId, "cacheId");

            // GetOrAdd may run the factory twice under contention, but every caller gets the one
            // stored instance.
            return this.caches.GetOrAdd(cacheId, id => new MemoryCache());
        }
    }

    /// <summary>
    /// A cache over a dictionary in memory.
    /// </summary>
    public class MemoryCache : ICache
    {
        private readonly ConcurrentDictionary<object, object> items = new ConcurrentDictionary<object, object>();

        public object Get(object key)
        {
            ValidationHelper.ValidateNotNullObject(key, "key");

            object value;
            return this.items.TryGetValue(key, out value) ? value : null;
        }

        public void Put(object key, object value)
        {
            ValidationHelper.ValidateNotNullObject(key, "key");

            // Null is never stored: a null value removes the key, and removing a missing key does
            // nothing.
            if (value == null)
            {
                object removed;
                this.items.TryRemove(key, out removed);
                return;
            }

            // The indexer overwrites an existing value instead of throwing on a duplicate key.
            this.items[key] = value;
        }

        public void Clear()
        {
            this.items.Clear();
        }
    }
}
