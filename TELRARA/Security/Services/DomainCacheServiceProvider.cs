/*
 * Factory for IDomainService that returns the caching DomainCacheService rather than the plain
 * DomainService. It keeps a domain adapter provider and a cache provider, both null-checked in the
 * constructor. Create passes both of them, together with the fixed cache id, to each service it
 * builds.
 */
using TELRARA.Framework.Cache;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Services;

namespace TELRARA.Security.Services
{
  public class DomainCacheServiceProvider : IDomainServiceProvider
  {
    /// <summary>
    /// Every service created here passes this id, so all of them ask the cache provider for the
    /// same named cache.
    /// </summary>
    public const string CACHE_ID = "DomainServiceCache";
    private IDomainAdapterProvider domainAdapterProviderField;
    private ICacheProvider cacheAdapterProviderField;

    internal IDomainAdapterProvider DomainAdapterProvider
    {
      get
      {
        return this.domainAdapterProviderField;
      }
      set
      {
        this.domainAdapterProviderField = value;
      }
    }

    internal ICacheProvider CacheAdapterProvider
    {
      get
      {
        return this.cacheAdapterProviderField;
      }
      set
      {
        this.cacheAdapterProviderField = value;
      }
    }

    public DomainCacheServiceProvider(IDomainAdapterProvider domainAdapterProvider, ICacheProvider cacheAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(domainAdapterProvider, "domainAdapterProvider");
      ValidationHelper.ValidateNotNullObject(cacheAdapterProvider, "cacheAdapterProvider");
      this.DomainAdapterProvider = domainAdapterProvider;
      this.CacheAdapterProvider = cacheAdapterProvider;
    }

    /// <summary>
    /// Only the configuration adapter is validated here. The literal passed to the service is equal
    /// to CACHE_ID.
    /// </summary>
    public IDomainService Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      return (IDomainService) new DomainCacheService(configurationAdapter, this.DomainAdapterProvider, this.CacheAdapterProvider, "DomainServiceCache");
    }
  }
}
