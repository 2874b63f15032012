using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Config.Common.Services;
using TELRARA.Framework.Service.Adapters.Interfaces;
using IStoreAdapter = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapter;
using IStoreAdapterProvider = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapterProvider;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Store
{
    /// <summary>
    /// A specific implementation of the Configuration Adapters' Provider.
    /// </summary>
    public class ConfigurationStoreAdapterProvider : IStoreAdapterProvider
    {
        /// <summary>
        /// Gets or sets the runtime configuration service provider.
        /// </summary>
        internal IRuntimeConfigurationServiceProvider RuntimeConfigurationServiceProvider { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationStoreAdapterProvider"/> class.
        /// </summary>
        /// <param name="runtimeConfigurationServiceProvider">The runtime configuration service provider.</param>
        public ConfigurationStoreAdapterProvider(IRuntimeConfigurationServiceProvider runtimeConfigurationServiceProvider)
        {
            // Rejects a null provider at construction, so every adapter created later can rely on
            // RuntimeConfigurationServiceProvider being set.
            ValidationHelper.ValidateNotNullObject(runtimeConfigurationServiceProvider, "runtimeConfigurationServiceProvider");

            RuntimeConfigurationServiceProvider = runtimeConfigurationServiceProvider;
        }

        /// <summary>
        /// Creates the store adapter using the specified config.
        /// </summary>
        /// <param name="config">The configuration.</param>
        public virtual IStoreAdapter CreateStoreAdapter(IConfigurationAdapter config)
        {
            ValidationHelper.ValidateNotNullObject(config, "config");

            // Each call returns a new, uncached adapter, and all adapters from one provider share
            // the same runtime configuration service provider. The config is only checked for null
            // here, matching the cached override, which does pass it into its cache.
            return new ConfigurationStoreAdapter(RuntimeConfigurationServiceProvider);
        }
    }
}
