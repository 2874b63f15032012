/*
 * Purges a fixed set of caches of one cache provider. The constructor copies the cache ids once;
 * each Create asks the provider for the cache of every id under the given configuration, and the
 * adapter it returns clears each of those caches whole.
 */
using System.Collections.Generic;
using System.Linq;

using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.CacheManager;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Cache
{
    /// <summary>
    /// Cache manager adapter that purges the named caches of a cache provider.
    /// </summary>
    public class CacheManagerAdapterProvider : ICacheManagerAdapterProvider
    {
        private readonly ICacheProvider cacheProvider;
        private readonly IEnumerable<string> cacheIds;

        public CacheManagerAdapterProvider(ICacheProvider cacheProvider, IEnumerable<string> cacheIds)
        {
            ValidationHelper.ValidateNotNullObject(cacheProvider, "cacheProvider");
            ValidationHelper.ValidateNotNullObject(cacheIds, "cacheIds");

            this.cacheProvider = cacheProvider;
            // ToList takes a snapshot, so later changes to the passed sequence do not change which
            // ids are purged.
            this.cacheIds = cacheIds.ToList();
        }

        public ICacheManagerAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            return new CacheManagerAdapter(this.cacheIds.Select(id => this.cacheProvider.BuildCache(id, configurationAdapter)).ToList());
        }

        private class CacheManagerAdapter : ICacheManagerAdapter
        {
            private readonly IEnumerable<ICache> caches;

            public CacheManagerAdapter(IEnumerable<ICache> caches)
            {
                this.caches = caches;
            }

            /// <summary>
            /// Token and domain are not read here: every cache built for the adapter is emptied,
            /// not just items of one domain.
            /// </summary>
            public void PurgeDomainCache(SecurityToken token, string domain)
            {
                foreach (ICache cache in this.caches)
                {
                    cache.Clear();
                }
            }
        }
    }
}
