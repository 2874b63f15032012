using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.Framework.Cache;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using TELRARA.Config.Common.Domain.View;
using TELRARA.Config.Common.Services;
using TELRARA.Config.Common.Domain.Rule;

namespace TELRARA.QUAVABEX.Adapters.Store
{
	/// <summary>
	/// Adaptador de acceso a los datos de configuración de reglas de negocio, que ofrece un hibrido de caché.
	/// </summary>
	internal class HybridConfigurationStoreAdapter : ConfigurationStoreAdapter
	{
		/// <summary>
		/// Obtiene o asigna el caché.
		/// </summary>
		protected BaseCache Cache
		{
			get;
			set;
		}

		/// <summary>
		/// Constructor de <see cref="HybridConfigurationStoreAdapter"/>.
		/// </summary>
		/// <param name="runtimeConfigurationServiceProvider">Proveedor del servicio de configuración runtime.</param>
		/// <param name="cache">Caché a utilizar.</param>
		public HybridConfigurationStoreAdapter(IRuntimeConfigurationServiceProvider runtimeConfigurationServiceProvider, BaseCache cache)
			: base(runtimeConfigurationServiceProvider)
		{
			// The cache is mandatory because every rule lookup and purge below goes through it, so
			// a null cache is rejected before the adapter can be used.
			ValidationHelper.ValidateNotNullObject(cache, "cache");

			this.Cache = cache;
		}

		/// <summary>
		/// Obtiene una regla de negocio por su código.
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="versionCode">Versión.</param>
		/// <param name="dataCommandCode">Comando de datos.</param>
		/// <param name="isDesigntime">Ver aplicaciones generadas.</param>
		/// <returns>Obtiene la regla de negocio.</returns>
		protected override Rule GetRule(SecurityToken token, string domain, string versionCode, string dataCommandCode, bool isDesigntime)
		{
			// Rules are cached in the "GetRule" region, keyed by domain, version code, command
			// code and design-time flag. The key holds no token value, so one entry serves every
			// caller with the same four values. A true and a false isDesigntime are stored
			// separately.
			var parameters = new CacheKey {
				{ "domain", domain },
				{ "versionCode", versionCode },
				{ "dataCommandCode", dataCommandCode },
				{ "isDesigntime", isDesigntime }
			};

			// The base lookup is passed as a delegate, so it runs only when the cache calls it.
			return this.Cache.GetCacheFunc("GetRule",  () => base.GetRule(token, domain, versionCode, dataCommandCode, isDesigntime), parameters);
		}

		/// <summary>
		/// Obtiene un objeto de aplicación.
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="ruleObjectCode">Codigo de objeto.</param>
		/// <param name="eventCode">Codigo de evento.</param>
		/// <returns>Objeto de aplicación.</returns>
		protected override RuleObject GetRuleObject(SecurityToken token, string domain, string ruleObjectCode, string eventCode)
		{
			// Rule objects use their own "GetRuleObject" region, keyed by domain, object code and
			// event code.
			var parameters = new CacheKey {
				{ "domain", domain },
				{ "ruleObjectCode", ruleObjectCode },
				{ "eventCode", eventCode }
			};

			return this.Cache.GetCacheFunc("GetRuleObject", () => base.GetRuleObject(token, domain, ruleObjectCode, eventCode), parameters);
		}

		/// <summary>
		/// Limpia los caches para un comando de datos.
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="domain">Dominio.</param>
		/// <param name="command">Comando de datos.</param>
		public override void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
		{
			// Only the "GetRule" region is cleared, by domain and by command name, which is the
			// value stored as dataCommandCode. Cached rule objects stay in place. The base
			// implementation is not called here, and a null command throws on command.Name.
			var parameters = new CacheKey {
				{ "domain", domain },
				{ "dataCommandCode", command.Name }
			};

			this.Cache.ClearCache("GetRule", parameters);
		}

		/// <summary>
		/// Limpia los caches de un domnio.
		/// </summary>
		/// <param name="token">Token.</param>
		/// <param name="domain">Dominio.</param>
		public override void PurgeDomainCache(SecurityToken token, string domain)
		{
			// The base purge runs first. Then both local regions are cleared by domain alone,
			// without version, command or event filters.
			base.PurgeDomainCache(token, domain);

			var parameters = new CacheKey {
				{ "domain", domain }
			};

			this.Cache.ClearCache("GetRule", parameters);
			this.Cache.ClearCache("GetRuleObject", parameters);
		}

	}
}
