using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Services;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Services
{
    /// <summary>
    /// Default FTS service provider.
    /// </summary>
    public class FTSServiceProvider : IFTSServiceProvider
    {
        /// <summary>
        /// Gets/Sets the FTS adapter provider.
        /// </summary>
        /// <value>The FTS adapter provider.</value>
        internal IFTSAdapterProvider FTSAdapterProvider { get; set; }

        /// <summary>
        /// Constructor with FTS adapter provider.
        /// </summary>
        /// <param name="ftsAdapterProvider">The FTS adapter provider.</param>
        public FTSServiceProvider(IFTSAdapterProvider ftsAdapterProvider)
        {
            // The same adapter provider is handed to every service created below.
            ValidationHelper.ValidateNotNullObject(ftsAdapterProvider, "ftsAdapterProvider");
            FTSAdapterProvider = ftsAdapterProvider;            
        }

        /// <summary>
        ///  Create a service.
        /// </summary>
        /// <param name="configurationAdapter">The configuration adapter.</param>
        /// <returns>Returns the created service.</returns>
        public IFTSService Create(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            // Each call returns a new service bound to the given configuration. The provider does
            // not keep the configuration.
            return new FTSService(configurationAdapter, FTSAdapterProvider);
        }
    }
}
