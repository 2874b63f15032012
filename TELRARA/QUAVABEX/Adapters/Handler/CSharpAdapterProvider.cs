using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Creates a CSharpAdapter instance with the right configuration.
    /// </summary>
    public class CSharpAdapterProvider : ICommandAdapterProvider
    {
        /// <summary>
        /// Gets/Sets the compiled store adapter provider.
        /// </summary>
        /// <value>The compiled store adapter provider.</value>
        internal ICompiledStoreAdapterProvider CompiledStoreAdapterProvider { get; set; }

        /// <summary>
        /// Constructor with compiled store adapter provider.
        /// </summary>
        /// <param name="compiledStoreAdapterProvider">The compiled store adapter provider.</param>
        public CSharpAdapterProvider(ICompiledStoreAdapterProvider compiledStoreAdapterProvider)
        {
            // Rejecting a null provider here means Create can use it without checking it again.
            ValidationHelper.ValidateNotNullObject(compiledStoreAdapterProvider, "compiledStoreAdapterProvider");
            CompiledStoreAdapterProvider = compiledStoreAdapterProvider;
        }

        /// <summary>
        /// Creates a CSharpAdapter instance with the right configuration
        /// </summary>
        /// <param name="configurationAdapter">Configuration object</param>
        /// <returns>A CSharpAdapter instance</returns>
        public ICommandAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

            // The compiled store adapter is built before the directory settings are read, so its
            // failures show up first.
            var compiledStoreAdapter = CompiledStoreAdapterProvider.CreateCompiledStoreAdapter(configurationAdapter);
            ValidationHelper.ValidateNotNullObject(compiledStoreAdapter, "compiledStoreAdapter");

            // A missing setting passes the string cast as null and is rejected by the check below.
            // A value of another type fails at the cast itself.
            var tempDir = (string)configurationAdapter.GetConfiguration("QUAVABEX_TEMP_DIR");
            ValidationHelper.ValidateNotNullObject(tempDir, "tempDir");

            var commonLibsDir = (string)configurationAdapter.GetConfiguration("QUAVABEX_COMMON_LIBS_DIR");
            ValidationHelper.ValidateNotNullObject(commonLibsDir, "commonLibsDir");

            // Both directories are required, but this code does not check that they exist.
            return new CSharpAdapter(new CSharpRuleConfiguration { CommonLibsDir = commonLibsDir, TemporaryDir = tempDir }, compiledStoreAdapter);
        }
    }
}
