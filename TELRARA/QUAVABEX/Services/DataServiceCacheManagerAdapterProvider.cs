/*
 * Adapts the data service to the cache manager adapter interface. The provider keeps a data
 * service provider, and each Create call builds a data service from the given configuration and
 * wraps it in a new adapter. That adapter forwards each domain cache purge, with its token and
 * domain, to its data service.
 */
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.CacheManager;
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Common.Services;

namespace TELRARA.QUAVABEX.Services
{
    /// <summary>
    /// Cache manager adapter that purges a domain's QUAVABEX caches through the data service.
    /// </summary>
    public class DataServiceCacheManagerAdapterProvider : ICacheManagerAdapterProvider
    {
        private readonly IDataServiceProvider dataServiceProvider;

        public DataServiceCacheManagerAdapterProvider(IDataServiceProvider dataServiceProvider)
        {
            // Checked here so that a missing provider fails at construction rather than on the
            // first Create call.
            ValidationHelper.ValidateNotNullObject(dataServiceProvider, "dataServiceProvider");

            this.dataServiceProvider = dataServiceProvider;
        }

        public ICacheManagerAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            // No adapter is cached: each call creates both a data service and an adapter around
            // it.
            return new DataServiceCacheManagerAdapter(this.dataServiceProvider.Create(configurationAdapter));
        }

        private class DataServiceCacheManagerAdapter : ICacheManagerAdapter
        {
            private readonly IDataService dataService;

            public DataServiceCacheManagerAdapter(IDataService dataService)
            {
                this.dataService = dataService;
            }

            public void PurgeDomainCache(SecurityToken token, string domain)
            {
                this.dataService.PurgeDomainCache(token, domain);
            }
        }
    }
}
