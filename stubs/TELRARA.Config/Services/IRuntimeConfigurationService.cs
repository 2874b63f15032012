// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain: its service interfaces.
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.Config.Common.Services
{
	/// <summary>
	/// Gives the configured rules of a domain.
	/// </summary>
	public interface IRuntimeConfigurationService
	{
		/// <summary>
		/// Gets a rule by its code.
		/// </summary>
		/// <param name="token">The security token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The version code (design time), or null.</param>
		/// <param name="ruleCode">The rule code.</param>
		/// <param name="throwIfNotFound">Whether a missing rule throws; otherwise null is returned.</param>
		/// <param name="isDesigntime">Whether the call is made at design time.</param>
		Rule GetRule(SecurityToken token, string domain, string versionCode, string ruleCode, bool throwIfNotFound, bool isDesigntime);

		/// <summary>
		/// Gets the rules run for an event of an application object.
		/// </summary>
		RuleObject GetRuleObject(SecurityToken token, string domain, string ruleObjectCode, string eventCode);
	}

	/// <summary>
	/// Creates the runtime configuration service of a domain.
	/// </summary>
	public interface IRuntimeConfigurationServiceProvider
	{
		IRuntimeConfigurationService Create(IConfigurationAdapter configuration);
	}
}
