namespace TELRARA.Framework.Service.CacheManager
{
    using Adapters.Interfaces;

    /// <summary>
    /// The cache-manager adapter provider.
    /// </summary>
    public interface ICacheManagerAdapterProvider
    {
        /// <summary>
        /// Create cache-manager adapter object
        /// </summary>
        /// <param name="configurationAdapter">Configuration adapter.</param>
        /// <returns>
        /// The <see cref="ICacheManagerAdapter"/> object.
        /// </returns>
        ICacheManagerAdapter Create(IConfigurationAdapter configurationAdapter);
    }
}
