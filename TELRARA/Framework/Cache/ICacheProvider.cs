using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.Framework.Cache
{
    /// <summary>
    /// Builds the caches by cache id.
    /// </summary>
    public interface ICacheProvider
    {
        /// <summary>
        /// Returns the cache of the given id.
        /// </summary>
        ICache BuildCache(string cacheId, IConfigurationAdapter configurationAdapter);
    }
}
