using System;
using System.Linq;
using System.Collections.Generic;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using TELRARA.Framework.Service.Adapters.Interfaces;
using Common.Logging;

namespace TELRARA.Framework.Service.CacheManager
{
	/// <summary>
	/// Manages security token cache instances.
	/// </summary>
	internal class DefaultCacheManagerAdapter : ICacheManagerAdapter
	{
		/// <summary>
		/// One logger is shared by all instances.
		/// </summary>
		private static readonly ILog logger = LogManager.GetLogger(typeof(DefaultCacheManagerAdapter));

		#region " ICacheManagerAdapter Members "

		/// <summary>
		/// Purges the domain cache for the specified token.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		public void PurgeDomainCache(SecurityToken token, string domain)
		{
			// Every handler is tried. An exception from one is logged, and the loop moves on to
			// the next, so handler failures never reach the caller.
			foreach (ICacheManagerAdapter handler in this.CacheManagerAdapters)
			{
				try
				{
					handler.PurgeDomainCache(token, domain);
				}
				catch (Exception ex)
				{
					// Failures are recorded only at Debug level. They are invisible when that
					// level is off.
					logger.Debug(String.Format("Unhandled exception occured during purging domain cache: {0}", ex.ToString()));
				}
			}
		}
		#endregion

		#region " Private Members "

		internal IConfigurationAdapter Configuration { get; set; }
		internal IEnumerable<ICacheManagerAdapter> CacheManagerAdapters { get; set; }

		#endregion

		#region " Constructors "

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultCacheManagerAdapter"/> class.
		/// </summary>
		/// <param name="configurationAdapter">The configuration adapter.</param>
		/// <param name="cacheManagerAdapterProviders">The cache manager adapter providers.</param>
		public DefaultCacheManagerAdapter(
			IConfigurationAdapter configurationAdapter,
			IEnumerable<ICacheManagerAdapterProvider> cacheManagerAdapterProviders)
		{
			ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
			ValidationHelper.ValidateNotNullObject(cacheManagerAdapterProviders, "cacheManagerAdapterProviders");

			this.Configuration = configurationAdapter;
			// Inner adapters are created once per instance, in provider order, and all of them
			// share this configuration. ToList keeps later purges from calling Create again.
			this.CacheManagerAdapters = InitializeCacheManagerAdapters(cacheManagerAdapterProviders, configurationAdapter);
		}
		#endregion

		#region " Protected Members "

		/// <summary>
		/// Initializes the cache manager adapters.
		/// </summary>
		/// <param name="cacheManagerAdapterProviders">The cache manager adapter providers.</param>
		/// <param name="configurationAdapter">The configuration adapter.</param>
		/// <returns></returns>
		protected IEnumerable<ICacheManagerAdapter> InitializeCacheManagerAdapters(
			IEnumerable<ICacheManagerAdapterProvider> cacheManagerAdapterProviders,
			IConfigurationAdapter configurationAdapter)
		{
			return cacheManagerAdapterProviders.Select(cmd => cmd.Create(configurationAdapter)).ToList();
		}
		#endregion
	}
}
