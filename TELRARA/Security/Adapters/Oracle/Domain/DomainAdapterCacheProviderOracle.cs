using TELRARA.Framework.Cache;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.Oracle.Domain
{
    /// <summary>
    /// Class that provides a Oracle cached domain adapter instance.
    /// </summary>
    public class DomainAdapterCacheProviderOracle : BaseDatabaseAdapterProvider, IDomainAdapterProvider
    {
        /// <summary>
        /// Gets or sets the cache provider instance.
        /// </summary>
        internal ICacheProvider CacheAdapterProvider { get; set; }

        /// <summary>
        /// Creates an instance of DomainAdapterCacheProviderOracle class tied to a cache adapter provider instance.<see cref="ICacheProvider"/>.
        /// </summary>
        /// <param name="cacheAdapterProvider">The cache adapter provider instance.</param>
        public DomainAdapterCacheProviderOracle(ICacheProvider cacheAdapterProvider)
        {
            ValidationHelper.ValidateNotNullObject(cacheAdapterProvider, "cacheAdapterProvider");

            CacheAdapterProvider = cacheAdapterProvider;
        }

        /// <summary>
        /// Creates an instance of Oracle domain cache adapter.
        /// </summary>
        /// <param name="configurationAdapter">Configuration adapter instance.</param>
        /// <returns>An instance that implements <see cref="IDomainAdapter"/> interface.</returns>
        public IDomainAdapter CreateDomainAdapter(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            // The property is internal and settable, so it may have been replaced with null after
            // construction; it is checked again on every call.
            ValidationHelper.ValidateNotNullObject(CacheAdapterProvider, "cacheAdapterProvider");

            // A missing setting casts to null and is stopped by the next check; a non-string value
            // throws InvalidCastException here.
            string connectionString = (string)configurationAdapter.GetConfiguration("DOMAIN_CONNECTION_STRING");

            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            // The cache is requested under the fixed name "DomainAdapterCache" with the same
            // configuration adapter that supplied the connection string.
            ICache cache = CacheAdapterProvider.BuildCache("DomainAdapterCache", configurationAdapter);

            ValidationHelper.ValidateNotNullObject(cache, "cache");

            return new OracleDbCacheAdapter(new DbAdapterConfiguration(connectionString), GetContextOrDefault(), cache);
        }
    }
}
