/*
 * Puts a cache in front of three lookups inherited from DomainService: domain by login, domain by
 * code, and login type by login. Each override builds a key from an object-type prefix, a
 * parameter name and the argument, then reads the cache that the cache provider builds from the
 * cache id and configuration. On a miss it calls the base lookup and stores the result under that
 * key. The public methods, with their validation and exception handling, stay in DomainService;
 * only the Internal steps are replaced.
 */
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
    /// <summary>
    /// Key prefixes: "d" marks a cached DomainInfo and "lt" a cached LoginType. So the same login
    /// yields different keys for the two lookups.
    /// </summary>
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
      ValidationHelper.ValidateNotNullObject(cacheAdapterProvider, "cacheAdapterProvider");
      ValidationHelper.ValidateNotNullObject(cacheId, "cacheId");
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
      // For login "user1" the key is "d_login_user1". A null read counts as a miss, so a null
      // domain is fetched again every time. If the base lookup throws, nothing is stored.
      string key = this.GetKey("d", "login", login);
      ICache cache = this.GetCache();
      DomainInfo objectFromCache = (DomainInfo) this.GetObjectFromCache(key);
      if (objectFromCache == null)
      {
        objectFromCache = base.GetDomainByLoginInternal(login);
        cache.Put(key, objectFromCache);
      }
      return objectFromCache;
    }

    protected override DomainInfo GetDomainByCodeInternal(string code)
    {
      // Key for code "x" is "d_code_x", which never clashes with a login key because the parameter
      // name differs.
      string key = this.GetKey("d", "code", code);
      ICache cache = this.GetCache();
      DomainInfo objectFromCache = (DomainInfo) this.GetObjectFromCache(key);
      if (objectFromCache == null)
      {
        objectFromCache = base.GetDomainByCodeInternal(code);
        cache.Put(key, objectFromCache);
      }
      return objectFromCache;
    }

    protected override LoginType GetLoginTypeByLoginInternal(string login)
    {
      string key = this.GetKey("lt", "login", login);
      ICache cache = this.GetCache();
      // Unboxing to a nullable LoginType lets an absent entry read as no value. A stored LoginType
      // is returned without calling the adapter.
      LoginType? loginType = (LoginType?) this.GetObjectFromCache(key);
      if (!loginType.HasValue)
      {
        loginType = base.GetLoginTypeByLoginInternal(login);
        cache.Put(key, loginType);
      }
      return loginType.Value;
    }

    protected object GetObjectFromCache(string key)
    {
      return this.GetCache().Get(key);
    }

    /// <summary>
    /// Called on every read and every write, so the cache is requested from the provider by id each
    /// time rather than held. A null cache throws.
    /// </summary>
    private ICache GetCache()
    {
      ICache cache = this.CacheAdapterProvider.BuildCache(this.CacheId, this.ConfigurationAdapter);
      ValidationHelper.ValidateNotNullObject(cache, "cache");
      return cache;
    }

    /// <summary>
    /// Joins the parts with "_": GetKey("lt", "login", "a", "b") gives "lt_login_a_b".
    /// </summary>
    private string GetKey(string objectTypeKey, string paramsKey, params string[] args)
    {
      string separator = "_";
      StringBuilder stringBuilder = new StringBuilder();
      stringBuilder.AppendFormat("{0}{1}{2}", objectTypeKey, separator, paramsKey);
      args.ToList<string>().ForEach(x => stringBuilder.AppendFormat("{0}{1}", separator, x));
      return stringBuilder.ToString();
    }
  }
}
