using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using System;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    ///     XmlDataRule adapter. 
    /// </summary>
    public class XmlDataRuleAdapter : Common.Adapters.Interfaces.ICommandAdapter
    {
        /// <summary>
        ///     Gets/Sets configuration.
        /// </summary>
        /// <value>
        ///     Returns the configuration.
        /// </value>
        internal XmlDataRuleConfiguration Configuration { get; set; }

        /// <summary>
        ///     Executes the specified command.
        /// </summary>
        /// <param name="context">	The execution context.</param>
        /// <param name="token">The security token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>
        ///     Returns the command result.
        /// </returns>
        public BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
        {
            // Only the command is checked. Token, domain and parameters play no part in the
            // result.
            ValidationHelper.ValidateNotNullObject(command, "command");
            // Execute expects a command that CanHandle accepts. The result is taken straight from
            // its Code, AsString and Body.
            var xmlCommand = command as XmlDataRuleCommand;

            try
            {
                return new XmlResult(command.Code, xmlCommand.AsString, xmlCommand.Body);
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Constructor for XmlDataRule command adapter.
        /// </summary>
        /// <param name="configuration">
        /// The configuration.
        /// </param>
        public XmlDataRuleAdapter(XmlDataRuleConfiguration configuration)
        {
            // The configuration is stored as given, without a null check.
            Configuration = configuration;
        }

        /// <summary>
        ///     Purges command cache.
        /// </summary>
        /// <param name="token">The security token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="command">The command.</param>
        public void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
        {
        }

        /// <summary>
        ///     Purges domain cache.
        /// </summary>
        /// <param name="token">The security token.</param>
        /// <param name="domain">The domain.</param>
        public void PurgeDomainCache(SecurityToken token, string domain)
        {
        }

        /// <summary>
        ///     Indicates whether command can be handled by this command adapter.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>
        ///     Returns true if the command can be handled by this command adapter.
        /// </returns>
        public bool CanHandle(DataCommand command)
        {
            // A null command is not an XmlDataRuleCommand, so it yields false.
            return command is XmlDataRuleCommand;
        }

        /// <summary>
        /// Validates the specified command without executing it.
        /// </summary>
        /// <param name="token">The security token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="versionCode">The version code.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="validationInfo">The validation information.</param>
        /// <returns>
        /// Returns true if the command passed validation; otherwise, false.
        /// </returns>
        public bool Validate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
        {
            // No validation is done for XML rules. Every command passes, and validationInfo is
            // returned empty.
            validationInfo = new ValidationInfo();
            return true;
        }

        /// <summary>
        /// Resolves the specified command with the specified parameters and returns the resulted command text. The command will not be executed.
        /// </summary>
        /// <param name="token">The security token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="versionCode">The version code.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>
        /// Returns the command text after resolving.
        /// </returns>
        public virtual string Resolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
        {
            // Parameters are not applied, and the body is returned exactly as stored.
            var xmlCommand = command as XmlDataRuleCommand;
            if (xmlCommand != null)
            {
                return xmlCommand.Body;
            }
            // Any other command type ends here, including null.
            throw new InvalidOperationException("Resolve could not be applied to command of this type");
        }

        /// <summary>
        /// Notifies a disconnect to adapter so it can release any adapter cached resources.
        /// </summary>
        public void Disconnect()
        {
        }
    }
}
