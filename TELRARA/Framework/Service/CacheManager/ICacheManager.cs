namespace TELRARA.Framework.Service.CacheManager
{
    using System.ServiceModel;
    
    using TELRARA.Framework.Service.FaultContracts;
    using TELRARA.Framework.Service.FaulContracts;

    /// <summary>
    /// Public interface for CacheManagerContainer.
    /// </summary>
    [ServiceContract]
    public interface ICacheManager
    {
        /// <summary>
        /// Purges the domain cache.
        /// </summary>
        /// <param name="request">The <see cref="PurgeDomainCacheRequest"/> request object.</param>
        /// <returns>The <see cref="PurgeDomainCacheResponse"/> response object.</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidTokenFaultDetail))]
        [FaultContract(typeof(UnhandledFaultDetail))]
        PurgeDomainCacheResponse PurgeDomainCache(PurgeDomainCacheRequest request);
    }
}
