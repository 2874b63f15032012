using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces
{
	/// <summary>
	/// Interface for command adapters.
	/// </summary>
	public interface ICommandAdapter
	{
		/// <summary>
		/// Executes the specified token.
		/// </summary>
		/// <param name="context">The execution context.</param>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="command">The command.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters);

		/// <summary>
		/// Validates the command for the given domain and version code against the parameters.
		/// Details come back through validationInfo, which every implementation must assign before
		/// returning, even when the result is true.
		/// </summary>
		bool Validate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo);

		/// <summary>
		/// Resolves the command for the given domain and version code to a string. Unlike Execute,
		/// it takes a version code and no execution context.
		/// </summary>
		string Resolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters);

		/// <summary>
		/// Removes loaded commands from cache.
		/// </summary>
		void PurgeCommandCache(SecurityToken token, string domain, DataCommand command);

		/// <summary>
		/// Removes all loaded commands from cache.
		/// </summary>
		void PurgeDomainCache(SecurityToken token, string domain);

		/// <summary>
		/// Determines whether this adapter can handle the specified command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <returns>
		/// 	<c>true</c> if this adapter can handle the specified command; otherwise, <c>false</c>.
		/// </returns>
		bool CanHandle(DataCommand command);

		/// <summary>
		/// Disconnects this instance.
		/// </summary>
		void Disconnect();
	}
}
