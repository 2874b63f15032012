/*
 * Declares a factory that yields the compiled rule store adapter to use for a given configuration
 * adapter.
 */
namespace TELRARA.QUAVABEX.Adapters.Handler
{
    #region Using Directives

    using TELRARA.Framework.Service.Adapters.Interfaces;

    #endregion

    /// <summary>Represents the store adapter provider.</summary>
    public interface ICompiledStoreAdapterProvider
    {
        ICompiledStoreAdapter CreateCompiledStoreAdapter(IConfigurationAdapter configurationAdapter);
    }
}
