using System.Linq;
using System.Text;
using TELRARA.Framework.Cache;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Services
{
  public class DomainCacheService : DomainService
  {
    private const string OBJECT_TYPE_DOMAIN = "d";
    private const string OBJECT_TYPE_LOGINTYPE = "lt";
    private const string PARAMS_LOGIN = "login";
    private const string PARAMS_CODE = "code";
    private IConfigurationAdapter configurationAdapterField;
    private ICacheProvider cacheAdapterProviderField;
    private string cacheIdField;

    internal IConfigurationAdapter ConfigurationAdapter
    {
      get
      {
        return this.configurationAdapterField;
      }
      set
      {
        this.configurationAdapterField = value;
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

    internal string CacheId
    {
      get
      {
        return this.cacheIdField;
      }
      set
      {
        this.cacheIdField = value;
      }
    }

    public DomainCacheService(IConfigurationAdapter configurationAdapter, IDomainAdapterProvider domainAdapterProvider, ICacheProvider cacheAdapterProvider, string cacheId)
      : base(configurationAdapter, domainAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject((object) cacheAdapterProvider, "cacheAdapterProvider");
      ValidationHelper.ValidateNotNullObject((object) cacheId, "cacheId");
      this.ConfigurationAdapter = configurationAdapter;
      this.CacheAdapterProvider = cacheAdapterProvider;
      this.CacheId = cacheId;
    }

    private DomainCacheService(IConfigurationAdapter configurationAdapter, IDomainAdapterProvider domainAdapterProvider)
      : base(configurationAdapter, domainAdapterProvider)
    {
    }

    protected override DomainInfo GetDomainByLoginInternal(string login)
    {
      string key = this.GetKey("d", "login", login);
      ICache cache = this.GetCache();
      DomainInfo objectFromCache = (DomainInfo) this.GetObjectFromCache(key);
      if (objectFromCache == null)
      {
        objectFromCache = base.GetDomainByLoginInternal(login);
        cache.Put(key, (object) objectFromCache);
      }
      return objectFromCache;
    }

    protected override DomainInfo GetDomainByCodeInternal(string code)
    {
      string key = this.GetKey("d", "code", code);
      ICache cache = this.GetCache();
      DomainInfo objectFromCache = (DomainInfo) this.GetObjectFromCache(key);
      if (objectFromCache == null)
      {
        objectFromCache = base.GetDomainByCodeInternal(code);
        cache.Put(key, (object) objectFromCache);
      }
      return objectFromCache;
    }

    protected override LoginType GetLoginTypeByLoginInternal(string login)
    {
      string key = this.GetKey("lt", "login", login);
      ICache cache = this.GetCache();
      LoginType? nullable = (LoginType?) this.GetObjectFromCache(key);
      if (!nullable.HasValue)
      {
        LoginType loginTypeByLoginInternal = base.GetLoginTypeByLoginInternal(login);
        nullable = new LoginType?(loginTypeByLoginInternal);
        cache.Put(key, (object) nullable);
      }
      return nullable.Value;
    }

    protected object GetObjectFromCache(string key)
    {
      ICache cache = this.GetCache();
      object obj = cache.Get(key);
      return obj;
    }

    private ICache GetCache()
    {
      ICache cache = this.CacheAdapterProvider.BuildCache(this.CacheId, this.ConfigurationAdapter);
      ValidationHelper.ValidateNotNullObject((object) cache, "cache");
      return cache;
    }

    private string GetKey(string objectTypeKey, string paramsKey, params string[] args)
    {
      string separator = "_";
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat("{0}{1}{2}", (object) objectTypeKey, (object) separator, (object) paramsKey);
      args.ToList<string>().ForEach((System.Action<string>) (x => stringBuilder.AppendFormat("{0}{1}", (object) separator, (object) x)));
      return stringBuilder.ToString();
    }
  }
}
