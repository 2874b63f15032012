namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    /// <summary>
    /// Temporary file store adapter provider
    /// </summary>
    public interface ITemporaryFileStoreAdapterProvider
    {
        /// <summary>
        /// Create ITemporaryFileStoreAdapter object
        /// </summary>
        /// <param name="configurationAdapter">Configuration adapter</param>
        /// <returns>TemporaryFileStoreAdapter</returns>
        ITemporaryFileStoreAdapter Create(IConfigurationAdapter configurationAdapter);
    }
}
