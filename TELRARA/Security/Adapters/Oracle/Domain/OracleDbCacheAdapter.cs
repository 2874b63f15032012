/*
 * Puts a cache in front of the Oracle lookup of a user's domain by login, with the login as the
 * key; a hit skips the base query.
 */
namespace TELRARA.Security.Adapters.Oracle.Domain
{
    using TELRARA.Framework.Cache;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Util;
    using TELRARA.Security.Common.Domain;

    public class OracleDbCacheAdapter : OracleDbAdapter
    {
        private ICache cache;

        public OracleDbCacheAdapter(DbAdapterConfiguration configuration, DbAdapterContext context, ICache cache) : base(configuration, context)
        {
            ValidationHelper.ValidateNotNullObject(cache, "cache");

            this.cache = cache;
        }

        public override DomainInfo GetDomainByLogin(string login)
        {
            var key = GetKey(login);

            var domainInfo = (DomainInfo)cache.Get(key);

            // A null from the cache counts as a miss: the base query runs and its result is stored
            // so later calls for this login are served from the cache.
            if (domainInfo == null)
            {
                domainInfo = base.GetDomainByLogin(login);
                cache.Put(key, domainInfo);
            }

            return domainInfo;
        }

        /// <summary>
        /// The key is the login string unchanged.
        /// </summary>
        private object GetKey(string login)
        {
           return login;      
        }

    }
}
