using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Cache
{
    /// <summary>
    /// Cache of the results of named functions by key, over the cache that a cache provider builds for a cache id.
    /// The keys stored under each name are kept in the cache too, so that the items of a partial key can be cleared.
    /// </summary>
    public class BaseCache
    {
        /// <summary>
        /// One static lock is shared by every instance, so caches of different ids also wait on
        /// each other while writing.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Gets the underlying cache.
        /// </summary>
        protected ICache Cache { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseCache"/> class.
        /// </summary>
        /// <param name="cacheId">The cache id.</param>
        /// <param name="cacheProvider">The provider that builds the cache.</param>
        /// <param name="configurationAdapter">The configuration adapter.</param>
        public BaseCache(string cacheId, ICacheProvider cacheProvider, IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullString(cacheId, "cacheId");
            ValidationHelper.ValidateNotNullObject(cacheProvider, "cacheProvider");

            // Instances built with the same id share whatever cache the provider returns for it,
            // including each name's key index.
            Cache = cacheProvider.BuildCache(cacheId, configurationAdapter);

            ValidationHelper.ValidateNotNullObject(Cache, "cache");
        }

        /// <summary>
        /// Returns the item cached for the function name and key; when there is none, calls the function and caches its result.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="function">The function that gives the item.</param>
        /// <param name="key">The key.</param>
        public T GetCacheFunc<T>(string name, Func<T> function, CacheKey key)
        {
            ValidationHelper.ValidateNotNullString(name, "name");
            ValidationHelper.ValidateNotNullObject(function, "function");
            ValidationHelper.ValidateNotNullObject(key, "key");

            // Example: name "GetCommand" with key {Domain=D1, Code=5} gives
            // "GetCommand(Code=5|Domain=D1)", whatever order the values were added in.
            string itemKey = GetItemKey(name, key);
            object cached = Cache.Get(itemKey);
            // A cached item of another type counts as missing, so the function runs again and
            // overwrites it.
            if (cached is T)
            {
                return (T)cached;
            }

            // The function runs outside the lock, so two callers may both compute the same item.
            // The last one to store it wins.
            T result = function();
            // Null results are never cached, so a function that gives null is called again on
            // every request.
            if (result != null)
            {
                lock (SyncRoot)
                {
                    Dictionary<string, CacheKey> index = GetIndex(name);
                    // The key is copied, so later changes to the caller's key do not alter the
                    // index.
                    index[itemKey] = new CacheKey(key);
                    Cache.Put(itemKey, result);
                    // The index is stored under its own key in the same cache. Clearing the cache
                    // drops the index along with the items.
                    Cache.Put(GetIndexKey(name), index);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes the items cached for the function name whose key holds all the values of the given key.
        /// </summary>
        /// <param name="name">The function name.</param>
        /// <param name="key">The key, or part of it.</param>
        public void ClearCache(string name, CacheKey key)
        {
            ValidationHelper.ValidateNotNullString(name, "name");
            ValidationHelper.ValidateNotNullObject(key, "key");

            lock (SyncRoot)
            {
                Dictionary<string, CacheKey> index = GetIndex(name);
                // ToList takes a snapshot before removal, because removing entries while
                // enumerating the dictionary would throw. An empty key matches every entry and
                // clears the whole name.
                foreach (string itemKey in index.Where(item => item.Value.Matches(key)).Select(item => item.Key).ToList())
                {
                    // Putting null removes the item, per the ICache contract.
                    Cache.Put(itemKey, null);
                    index.Remove(itemKey);
                }
                Cache.Put(GetIndexKey(name), index);
            }
        }

        private Dictionary<string, CacheKey> GetIndex(string name)
        {
            // Gives a fresh empty index when none is cached yet, or when the cache holds something
            // else under that key.
            return Cache.Get(GetIndexKey(name)) as Dictionary<string, CacheKey> ?? new Dictionary<string, CacheKey>();
        }

        private static string GetItemKey(string name, CacheKey key)
        {
            return name + "(" + key + ")";
        }

        private static string GetIndexKey(string name)
        {
            return name + "#keys";
        }
    }
}
