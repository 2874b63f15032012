namespace TELRARA.Framework.Service.CacheManager
{
    using TELRARA.Framework.Security;
    using Adapters.Interfaces;

    /// <summary>
    /// Cache-manager adapter interface.
    /// </summary>
    public interface ICacheManagerAdapter
    {
        /// <summary>
        /// Purges the domain cache.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="domain">The domain.</param>
        void PurgeDomainCache(SecurityToken token, string domain);
    }
}
