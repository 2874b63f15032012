using TELRARA.QUAVABEX.Common.Adapters;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Config.Common.Services;
using TELRARA.Framework.Cache;
using TELRARA.Framework.Service.Adapters.Interfaces;
using IStoreAdapter = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapter;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Store
{
    /// <summary>
    /// A specific implementation of the Configuration Adapters' Provider with cache capabilities.
    /// </summary>
    public class HybridConfigurationStoreAdapterProvider : ConfigurationStoreAdapterProvider
    {
        /// <summary>
        /// Every BaseCache this provider creates uses this same id.
        /// </summary>
        private const string CACHE_ID = "RuleConfiguration";

        /// <summary>
        /// Gets or sets the cache provider.
        /// </summary>
        internal ICacheProvider CacheProvider { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HybridConfigurationStoreAdapterProvider" /> class.
        /// </summary>
        /// <param name="runtimeConfigurationServiceProvider">The runtime configuration service provider.</param>
        /// <param name="cacheProvider">The cache provider.</param>
        public HybridConfigurationStoreAdapterProvider(IRuntimeConfigurationServiceProvider runtimeConfigurationServiceProvider, ICacheProvider cacheProvider) :
            base(runtimeConfigurationServiceProvider)
        {
            // A missing cache provider is rejected here, so it fails at construction rather than
            // on the first CreateStoreAdapter call.
            ValidationHelper.ValidateNotNullObject(cacheProvider, "cacheProvider");

            CacheProvider = cacheProvider;
        }

        /// <summary>
        /// Creates the store adapter using the specified config.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public override IStoreAdapter CreateStoreAdapter(IConfigurationAdapter config)
        {
            ValidationHelper.ValidateNotNullObject(config, "config");

            // A new BaseCache is built on every call from the shared cache provider and the given
            // config. The config is validated first because it is passed into the cache.
            BaseCache cacheImpl = new BaseCache(CACHE_ID, CacheProvider, config);
            ValidationHelper.ValidateNotNullObject(cacheImpl, "cacheImpl");

            return new HybridConfigurationStoreAdapter(RuntimeConfigurationServiceProvider, cacheImpl);
        }
    }
}
