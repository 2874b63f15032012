using System.Data.Common;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.Framework.Cache;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Common.Services;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Hybrid direct command adapter
    /// </summary>
    /// <seealso cref="ICommandAdapter"/>
    internal class HybridDirectAdapter : DirectAdapter
    {
        /// <summary>
        /// Gets or sets the Cache 
        /// </summary>
        protected BaseCache Cache
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HybridDirectAdapter"/> class.
        /// </summary>
        /// <param name="configurationAdapter"> The configuration adapter. </param>
        /// <param name="persistenceServiceProvider"> The persistence service provider. </param>
        /// <param name="dbAdapterProvider">The db adapter provider</param>
        /// <param name="objectContextExecutorServiceProvider">The object executor</param>
        /// <param name="cache">The cache object</param>
        public HybridDirectAdapter(
            IConfigurationAdapter configurationAdapter,
            IDirectPersistenceServiceProvider persistenceServiceProvider,
            IDbAdapterProvider dbAdapterProvider,
            IObjectContextExecutorServiceProvider objectContextExecutorServiceProvider,
            BaseCache cache)
            : base(configurationAdapter, persistenceServiceProvider, dbAdapterProvider, objectContextExecutorServiceProvider)
        {
            ValidationHelper.ValidateNotNullObject(cache, "cache");

            Cache = cache;
        }

        /// <summary>
        /// Gets the key under which the command may be looked in the cache
        /// </summary>
        /// <param name="command">The command to get the key from</param>
        /// <returns>The command cache key</returns>
        protected virtual string GetKey(DataCommand command)
        {
            // Virtual so that subclasses can change what identifies a command in the cache. Two
            // commands with the same key share one cached reader command within a domain.
            ValidationHelper.ValidateNotNullObject(command, "command");

            return command.GetHashKey();
        }

        /// <summary>
        /// Gets the reader SqlDataCommand
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for building</param>
        /// <returns>Reader SqlDataCommand</returns>
        protected override ReaderSqlDataCommand GetReaderSqlDataCommand(
            SecurityToken token, 
            string domain,
            DataCommand command, 
            ParameterCollection parameters)
        {
            // The key combines domain and command hash, so the same command in two domains is
            // cached separately.
            CacheKey cacheKey = new CacheKey();
            cacheKey["domain"] = domain;
            cacheKey["hash"] = GetKey(command);

            // The token and parameters are not part of the key, so a reader command built for the
            // first caller is reused for every later call with the same domain and hash. The
            // lambda calls base rather than this override, which avoids recursing through the
            // cache. The cast throws InvalidCastException for any command that is not a
            // PaginatedObjectSelectDataCommand.
            return Cache.GetCacheFunc("ReaderSqlDataCommand", () => base.GetReaderSqlDataCommand(token, domain, (PaginatedObjectSelectDataCommand)command, parameters), cacheKey);
        }
    }
}
