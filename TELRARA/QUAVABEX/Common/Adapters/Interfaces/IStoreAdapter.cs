using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Security;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces
{
	/// <summary>
	/// Represents a storage adapter.
	/// </summary>
	public interface IStoreAdapter
	{
		/// <summary>
		/// Gets the data command.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The version code.</param>
		/// <param name="dataCommandCode">The data command code.</param>
		/// <returns></returns>
		DataCommand GetDataCommand(SecurityToken token, string domain, string versionCode, string dataCommandCode);

		/// <summary>
		/// Same lookup as the four-argument overload, plus an isDesigntime flag. Commands can be
		/// dropped through PurgeCommandCache and PurgeDomainCache, so a command returned here may
		/// be a cached instance that other callers also hold.
		/// </summary>
		DataCommand GetDataCommand(SecurityToken token, string domain, string versionCode, string dataCommandCode, bool isDesigntime);

		/// <summary>
		/// Creates the data command.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The version code.</param>
		/// <param name="dataCommandCode">The data command code.</param>
		/// <param name="ruleType">The rule type.</param>
		/// <param name="body">The command body.</param>
		/// <returns></returns>
		DataCommand CreateDataCommand(SecurityToken token, string domain, string versionCode, string dataCommandCode, RuleType ruleType, string body);

		/// <summary>
		/// Gets the commands asociated with specified rule object.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="ruleObjectCode">The rule object code.</param>
		/// <param name="eventCode">The event code.</param>
		/// <returns></returns>
		DataCommand[] GetRuleObjectCommands(SecurityToken token, string domain, string ruleObjectCode, string eventCode);

		/// <summary>
		/// Removes loaded commands from cache.
		/// </summary>
		void PurgeCommandCache(SecurityToken token, string domain, DataCommand command);

		/// <summary>
		/// Removes all loaded commands from cache.
		/// </summary>
		void PurgeDomainCache(SecurityToken token, string domain);
	}
}
