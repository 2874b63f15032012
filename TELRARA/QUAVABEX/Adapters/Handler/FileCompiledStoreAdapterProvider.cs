using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// <see cref="ICompiledStoreAdapterProvider"/> that creates <see cref="FileCompiledStoreAdapter"/> instances.
    /// </summary>
    public class FileCompiledStoreAdapterProvider : ICompiledStoreAdapterProvider
    {
        /// <summary>
        /// Creates the compiled store adapter.
        /// </summary>
        /// <param name="configurationAdapter">The configuration adapter.</param>
        /// <returns>
        /// Returns a reference to a newly created <see cref="FileCompiledStoreAdapter"/> instance.
        /// </returns>
        public ICompiledStoreAdapter CreateCompiledStoreAdapter(IConfigurationAdapter configurationAdapter)
        {
            // Each call builds a new adapter over the directory named by QUAVABEX_COMPILED_DIR.
            // Adapters with the same setting share the same files.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            var compiledStoreDir = (string)configurationAdapter.GetConfiguration("QUAVABEX_COMPILED_DIR");
            // A missing setting fails here, before any adapter is constructed.
            ValidationHelper.ValidateNotNullObject(compiledStoreDir, "compiledStoreDir");

            return new FileCompiledStoreAdapter(new Common.Adapters.Domain.FileStoreAdapterConfiguration(compiledStoreDir));
        }
    }
}
