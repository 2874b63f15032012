using TELRARA.QUAVABEX.Common.Adapters;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Cache;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// A specific implementation of the Decision Adapter Provider
    /// </summary>
    public class DecisionAdapterProvider : ICommandAdapterProvider
    {
        /// <summary>
        /// Gets or sets the DB adapter provider.
        /// </summary>
        /// <value>
        /// The DB adapter provider.
        /// </value>
        internal IDbAdapterProvider DbAdapterProvider { get; set; }

        /// <summary>
        /// Gets or sets the direct adapter provider.
        /// </summary>
        /// <value>
        /// The direct adapter provider.
        /// </value>
        internal ICommandAdapterProvider DirectAdapterProvider { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DecisionAdapterProvider" /> class.
        /// </summary>
        /// <param name="dbAdapterProvider">The database adapter provider.</param>
        /// <param name="directAdapterProvider">The direct adapter provider.</param>
        public DecisionAdapterProvider(IDbAdapterProvider dbAdapterProvider, ICommandAdapterProvider directAdapterProvider)
        {
            // Both providers are checked before either property is set, so a null argument fails
            // construction without leaving a half-initialised instance.
            ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");
            ValidationHelper.ValidateNotNullObject(directAdapterProvider, "directAdapterProvider");

            this.DbAdapterProvider = dbAdapterProvider;
            this.DirectAdapterProvider = directAdapterProvider;
        }

        /// <summary>
        /// Builds a fresh DecisionAdapter for the given configuration on every call, so adapters
        /// are not cached or reused here.
        /// </summary>
        public ICommandAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

            // Every adapter created receives the same two provider instances held by this
            // provider, so they are shared across all adapters.
            return new DecisionAdapter(configurationAdapter, this.DbAdapterProvider, this.DirectAdapterProvider);
        }
    }
}
