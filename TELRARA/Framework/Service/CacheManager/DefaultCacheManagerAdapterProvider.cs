using System.Collections.Generic;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.CacheManager
{
	/// <summary>
	/// Provides <see cref="DefaultCacheManagerAdapter"/> instances associated with a particular configuration adapter.
	/// </summary>
	public class DefaultCacheManagerAdapterProvider : ICacheManagerAdapterProvider
	{
		/// <summary>
		/// Gets or sets the providers.
		/// </summary>
		/// <value>The providers.</value>
		internal IEnumerable<ICacheManagerAdapterProvider> Providers { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultCacheManagerAdapterProvider"/> class.
		/// </summary>
		/// <param name="cacheManagerAdapterProviders">The cache manager adapter providers.</param>
		public DefaultCacheManagerAdapterProvider(IEnumerable<ICacheManagerAdapterProvider> cacheManagerAdapterProviders)
		{
			ValidationHelper.ValidateNotNullObject(cacheManagerAdapterProviders, "cacheManagerAdapterProviders");
			// The sequence is stored as given, not copied. Each Create enumerates it again, so
			// changes to the source affect adapters created afterwards.
			this.Providers = cacheManagerAdapterProviders;
		}

		#region " ICacheManagerAdapterProvider Members "

		/// <summary>
		/// Creates an instance of <see cref="DefaultCacheManagerAdapter"/> with a particular configuration adapter.
		/// </summary>
		/// <param name="configurationAdapter">The configuration adapter.</param>
		/// <returns>An instance of <see cref="DefaultCacheManagerAdapter"/> with a particular configuration adapter.</returns>
		public ICacheManagerAdapter Create(IConfigurationAdapter configurationAdapter)
		{
			// Every call produces a new manager, with new inner adapters created from each stored
			// provider for this configuration.
			return new DefaultCacheManagerAdapter(configurationAdapter, this.Providers);
		}
		#endregion
	}
}
