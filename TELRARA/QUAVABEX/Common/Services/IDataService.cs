using System;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Common.Messages;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.QUAVABEX.Common.Services
{
	/// <summary>
	/// Represents a data service.
	/// </summary>
	public interface IDataService
	{
		/// <summary>
		/// Executes the specified token.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="dataCommands">The data commands.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		BaseResult Execute(SecurityToken token, string domain, DataCommand[] dataCommands, ParameterCollection parameters);

		/// <summary>
		/// Executes the specified token.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The version code.</param>
		/// <param name="commandName">The command name.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		BaseResult Execute(SecurityToken token, string domain, string versionCode, string commandName, ParameterCollection parameters);

		/// <summary>
		/// Executes the specified context.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The version code.</param>
		/// <param name="commandName">The command name.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, string versionCode, string commandName, ParameterCollection parameters);

		/// <summary>
		/// Executes the async.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="commandName">Name of the command.</param>
		/// <param name="parameters">The parameters.</param>
		/// <param name="asyncCallback">The async callback.</param>
		/// <param name="dataParamName">Name of the data param.</param>
		/// <param name="statusParamName">Name of the status param.</param>
		/// <param name="callbackDataType">Type of the callback data.</param>
		/// <param name="method">The method.</param>
		/// <returns></returns>
		BaseResult ExecuteAsync(SecurityToken token, string domain, string commandName, ParameterCollection parameters,
						  string asyncCallback, string dataParamName, string statusParamName,
						  CallbackType callbackDataType, HTTPMethod method);

		/// <summary>
		/// Ends the execute.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="commandName">Name of the command.</param>
		/// <param name="parameters">The parameters.</param>
		/// <param name="asyncCallback">The async callback.</param>
		/// <param name="dataParamName">Name of the data param.</param>
		/// <param name="statusParamName">Name of the status param.</param>
		/// <param name="callbackDataType">Type of the callback data.</param>
		/// <param name="method">The method.</param>
		void EndExecuteAsync(SecurityToken token, string domain, string commandName, ParameterCollection parameters,
							 string asyncCallback, string dataParamName, string statusParamName,
							 CallbackType callbackDataType, HTTPMethod method);

		/// <summary>
		/// Executes the rule object.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="ruleObjectCode">The rule object code.</param>
		/// <param name="eventCode">The event code.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		BaseResult ExecuteRuleObject(SecurityToken token, string domain, string ruleObjectCode, string eventCode, ParameterCollection parameters);

		/// <summary>
		/// Removes loaded commands from cache.
		/// </summary>
		void PurgeCommandCache(SecurityToken token, string domain, string versionCode, string commandName);

		/// <summary>
		/// Removes all loaded commands from cache.
		/// </summary>
		void PurgeDomainCache(SecurityToken token, string domain);

		/// <summary>
		/// Validates a command given by name, type and body for the domain and version code. The
		/// details come back through validationInfo, which every implementation must assign before
		/// returning, even on success.
		/// </summary>
		bool Validate(SecurityToken token, string domain, string versionCode, string commandName, string commandType, string body, ParameterCollection parameters, out ValidationInfo validationInfo);

		/// <summary>
		/// Resolves a command described the same way as in Validate into a string. Like Validate,
		/// it takes the body directly instead of only a stored command name.
		/// </summary>
		string Resolve(SecurityToken token, string domain, string versionCode, string commandName, string commandType, string body, ParameterCollection parameters);
	}
}
