/*
 * Purges one domain's caches over REST. The request, its token, its domain and the token's tenant
 * are checked in that order, and then the Spring "cacheManagerAdapter" provider builds an adapter
 * for the domain's configuration, which does the purge. Any failure goes to HandleException and is
 * rethrown, so the endpoint's JsonWebHttpBehavior answers it as a JSON 500.
 */
using System;
using System.ServiceModel;

using TELRARA.Framework.Security;
using TELRARA.Framework.Service.CacheManager;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Spring;

namespace TELRARA.Host.Services
{
    /// <summary>
    /// Purges a domain's caches through the configured cache manager adapters.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class CacheManagerService : BaseWebService, ICacheManager
    {
        public PurgeDomainCacheResponse PurgeDomainCache(PurgeDomainCacheRequest request)
        {
            try
            {
                ValidateRequest(request);
                ValidateToken(request.Token);
                ValidateDomain(request.Domain);
                SecurityToken token = GetTokenFromString(request.Token);
                ValidateTenant(GetTenantFromToken(token));

                SpringApplicationContext.Resolve<ICacheManagerAdapterProvider>("cacheManagerAdapter")
                    .Create(ServiceInvoker.GetConfiguration(request.Domain))
                    .PurgeDomainCache(token, request.Domain);
                return new PurgeDomainCacheResponse();
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
        }
    }
}
