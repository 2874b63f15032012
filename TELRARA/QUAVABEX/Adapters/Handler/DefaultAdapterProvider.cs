using System.Collections.Generic;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Implements <see cref="ICommandAdapterProvider"/> interface
    /// </summary>
    public class DefaultAdapterProvider : ICommandAdapterProvider
    {
        /// <summary>
        /// Gets or sets the Providers 
        /// </summary>
        internal IEnumerable<ICommandAdapterProvider> Providers
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultAdapterProvider"/> class.
        /// </summary>
        /// <param name="commandAdapterProviders">The command adapter providers.</param>
        public DefaultAdapterProvider(IEnumerable<ICommandAdapterProvider> commandAdapterProviders)
        {
            ValidationHelper.ValidateNotNullObject(commandAdapterProviders, "commandAdapterProviders");

            // Only the sequence reference is kept. It is enumerated again on every Create, so a
            // lazily built sequence is re-evaluated each time.
            Providers = commandAdapterProviders;
        }

        /// <summary>
        /// Creates the specified configuration adapter.
        /// </summary>
        /// <param name="configurationAdapter">The configuration adapter.</param>
        /// <returns></returns>
        public ICommandAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            // Every call returns a new DefaultAdapter, which calls Create on each inner provider.
            // Child adapters are therefore never shared between two DefaultAdapter instances.
            return new DefaultAdapter(configurationAdapter, Providers);
        }
    }
}
