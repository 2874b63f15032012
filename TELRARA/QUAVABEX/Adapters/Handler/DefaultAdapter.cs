using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using Common.Logging;
using Braverex.Localization.Common;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Default <see cref="ICommandAdapter"/> implementation.
    /// </summary>
    internal class DefaultAdapter : ICommandAdapter
    {
        /// <summary>
        /// Used only by PurgeDomainCache, which logs a child adapter's purge failure at debug level
        /// and does not rethrow it.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(DefaultAdapter));
        
        /// <summary>
        /// IConfigurationAdapter object reference
        /// </summary>
        internal IConfigurationAdapter Configuration
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the CommandAdapterTypesList 
        /// </summary>
        internal IEnumerable<ICommandAdapter> CommandAdapterTypesList
        {
            get;
            set;
        }
        
        /// <summary>
        /// Initializes a new instance of the DefaultAdapter
        /// </summary>
        /// <param name="configurationAdapter">The configuration adapter</param>
        /// <param name="commandAdapterProviders">The sqlcommand adapter providers</param>
        public DefaultAdapter(IConfigurationAdapter configurationAdapter, IEnumerable<ICommandAdapterProvider> commandAdapterProviders)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            ValidationHelper.ValidateNotNullObject(commandAdapterProviders, "commandAdapterProviders");

            Configuration = configurationAdapter;

            // The child adapters are built once here, one per provider and in provider order. That
            // order decides which adapter GetCommandAdapter picks when more than one can handle a
            // command.
            CommandAdapterTypesList = 
                InitializeCommandAdapters(
                    commandAdapterProviders, 
                    configurationAdapter);
        }

        /// <summary>
        /// Executes the given command
        /// </summary>
        /// <param name="context">The execution context</param>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <returns>Base result</returns>
        public BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");
            // Only this public entry checks the context. DoExecute calls
            // context.EvaluateParameters without a null check, so overrides and other callers must
            // pass a non-null context.
            ValidationHelper.ValidateNotNullObject(context, "context");

            try
            {
                BaseResult baseResult = DoExecute(context, token, domain, command, parameters);

                return baseResult;
            }
            catch (Exception ex)
            {
                // For any exception outside the three types HandleException lets through, it
                // throws a RuleAdapterException, so the bare throw below only rethrows
                // InvalidDataCommandException, DataCommandTypeNotSupportedException or
                // ParameterNotFoundException unchanged.
                HandleException(ex);

                throw;
            }
            finally
            {
                // Runs after success and failure alike and disconnects every child adapter, not
                // only the one that ran. If a Disconnect throws here, that exception replaces the
                // result or the exception already in flight.
                DisconnectCommands();
            }
        }

        /// <summary>
        /// Executes the given command
        /// </summary>
        /// <param name="context">The execution context</param>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">DataCommand to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <exception cref="InvalidDataCommandException">
        /// When command is not valid for execution
        /// </exception>
        /// <returns>Base result</returns>
        protected virtual BaseResult DoExecute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            ICommandAdapter commandAdapter = GetCommandAdapter(command);

            if (commandAdapter == null)
            {
                throw new InvalidDataCommandException(command);
            }

            // Parameters are evaluated only after an adapter has been found, so an unrecognised
            // command fails with InvalidDataCommandException before any evaluation.
            context.EvaluateParameters(command);

            return commandAdapter.Execute(context, token, domain, command, parameters);
        }

        /// <summary>
        /// Purges the command result cache
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">DataCommand to purge cached result of</param>
        /// <exception cref="InvalidDataCommandException">
        /// When data command was not recognised
        /// </exception>
        public void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");

            try
            {
                // Kept inside the try so that a missing adapter also passes through
                // HandleException and the finally disconnect.
                ICommandAdapter commandAdapter = GetCommandAdapter(command);

                if (commandAdapter == null)
                {
                    throw new InvalidDataCommandException(command);
                }

                commandAdapter.PurgeCommandCache(token, domain, command);
            }
            catch (Exception ex)
            {
                HandleException(ex);

                throw;
            }
            finally
            {
                DisconnectCommands();
            }
        }

        /// <summary>
        /// Purges the entire domain execution result cache
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        public void PurgeDomainCache(SecurityToken token, string domain)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");

            // Unlike the other entry points, this method has no HandleException and no
            // DisconnectCommands. Each adapter is purged on its own, so a failing one does not
            // stop the rest from being purged.
            foreach (ICommandAdapter commandAdapter in CommandAdapterTypesList)
            {
                try
                {
                    commandAdapter.PurgeDomainCache(token, domain);
                }
                catch (Exception)
                {
                    // Only the adapter type name is logged. The caught exception is discarded and
                    // the method still returns normally.
                    LogHelper.Debug(logger, LocManager.LogsDebug.D1900015, commandAdapter.GetType().Name);
                }
            }
        }
        
        /// <summary>
        /// Validates the given command parameters
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="versionCode">The version code, if any</param>
        /// <param name="command">DataCommand to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <param name="validationInfo">ValidationInfo variable where validation info could be saved</param>
        /// <exception cref="InvalidDataCommandException">
        /// When command is not valid for execution
        /// </exception>
        /// <returns>True if command validation has succeeded, false otherwise</returns>
        public bool Validate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            try
            {
                // If DoValidate throws, validationInfo is never assigned and the caller gets the
                // exception instead of a false result.
                return DoValidate(token, domain, versionCode, command, parameters, out validationInfo);
            }
            catch (Exception ex)
            {
                HandleException(ex);

                throw;
            }
            finally
            {
                DisconnectCommands();
            }

        }
        
        /// <summary>
        /// Validates the given command parameters
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="versionCode">The version code, if any</param>
        /// <param name="command">DataCommand to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <param name="validationInfo">ValidationInfo variable where validation info could be saved</param>
        /// <exception cref="InvalidDataCommandException">
        /// When command is not valid for execution
        /// </exception>
        /// <returns>True if command validation has succeeded, false otherwise</returns>
        protected virtual bool DoValidate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            ICommandAdapter commandAdapter = GetCommandAdapter(command);

            if (commandAdapter == null)
            {
                throw new InvalidDataCommandException(command);
            }

            // The chosen child adapter sets validationInfo. This class adds nothing to it.
            return commandAdapter.Validate(token, domain, versionCode, command, parameters, out validationInfo);
        }

        /// <summary>
        /// Resolves the object reference identifier by unique key from any sort of database.
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="versionCode">The version code, if any</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <exception cref="InvalidDataCommandException">
        /// When command is not valid for execution
        /// </exception>
        /// <returns>Object reference identifier if object was found successfully.
        /// Otherwise null is returned
        /// </returns>
        public string Resolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            try
            {
                return DoResolve(token, domain, versionCode, command, parameters);
            }
            catch (Exception ex)
            {
                HandleException(ex);

                throw;
            }
            finally
            {
                DisconnectCommands();
            }
        }
        
        /// <summary>
        /// Resolves the object reference identifier by unique key from any sort of database.
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="versionCode">The version code, if any</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <exception cref="InvalidDataCommandException">
        /// When command is not valid for execution
        /// </exception>
        /// <returns>Object reference identifier if object was found successfully.
        /// Otherwise null is returned
        /// </returns>
        protected virtual string DoResolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            ICommandAdapter commandAdapter = GetCommandAdapter(command);

            if (commandAdapter == null)
            {
                throw new InvalidDataCommandException(command);
            }

            // A null result from the child adapter means the object was not found and is passed
            // back as is.
            return commandAdapter.Resolve(token, domain, versionCode, command, parameters);
        }

        /// <summary>
        /// Determines whether this <see cref="ICommandAdapter"/> can handle the given 
        /// <paramref name="command"/>
        /// </summary>
        /// <param name="command">The <see cref="DataCommand"/> to be examined</param>
        /// <returns>True if this adapter can handle a given <paramref name="command"/>, 
        /// False - otherwise </returns>
        public bool CanHandle(DataCommand command)
        {
            // A null command throws from GetCommandAdapter's validation rather than returning
            // false. The result is true when at least one child adapter claims the command.
            ICommandAdapter commandAdapter = GetCommandAdapter(command);

            return commandAdapter != null;
        }

        /// <summary>
        /// Disconnects this <see cref="ICommandAdapter"/> implementation
        /// </summary>
        public void Disconnect()
        {
            DisconnectCommands();
        }
                
        /// <summary>
        /// Creates a list of the available command adapters
        /// </summary>
        /// <param name="commandAdapterProviders">Command adapter providers list</param>
        /// <param name="configurationAdapter">Configuration adapter</param>
        /// <returns>List of command adapters</returns>
        protected IEnumerable<ICommandAdapter> InitializeCommandAdapters(IEnumerable<ICommandAdapterProvider> commandAdapterProviders, IConfigurationAdapter configurationAdapter)
        {
            // The list is built eagerly, so later enumerations by GetCommandAdapter and
            // DisconnectCommands reuse the same adapter instances instead of calling the providers
            // again.
            List<ICommandAdapter> commandAdaptersList = new List<ICommandAdapter>();

            foreach (ICommandAdapterProvider commandAdapterProvider in commandAdapterProviders)
            {
                // Each provider is called exactly once per DefaultAdapter, and every child adapter
                // gets the same configuration adapter.
                commandAdaptersList.Add(commandAdapterProvider.Create(configurationAdapter));
            }

            return commandAdaptersList;
        }

        /// <summary>
        /// Common exception handler
        /// </summary>
        /// <param name="exception">Exception to be analyzed</param>
        protected virtual void HandleException(Exception exception)
        {
            // These three types reach the caller unchanged. Every other exception, including an
            // existing RuleAdapterException, is wrapped in a new RuleAdapterException with the
            // original as its inner exception.
            if (!(exception is InvalidDataCommandException) &&
                !(exception is DataCommandTypeNotSupportedException) &&
                !(exception is ParameterNotFoundException))
            {
                throw new RuleAdapterException("Unhandled rule adapter exception", exception);
            }
        }
        
        /// <summary>
        /// Disconnects the <see cref="ICommandAdapter"/> implementation(s) beneath
        /// </summary>
        protected virtual void DisconnectCommands()
        {
            foreach(ICommandAdapter commandAdapter in CommandAdapterTypesList)
            {
                // Stops at the first Disconnect that throws, so adapters later in the list are not
                // disconnected on that call.
                commandAdapter.Disconnect();
            }
        }

        /// <summary>
        /// Gets the <see cref="ICommandAdapter"/> type register provider matrix
        /// </summary>
        /// <param name="command">DataCommand to get command adapter type for</param>
        /// <returns>Command adapter provider</returns>
        /// <exception cref="ArgumentNullException">
        /// If <paramref name="command"/> argument is null</exception>
        protected ICommandAdapter GetCommandAdapter(DataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");

            // First match wins, in the order the providers were given. Adapters after the match
            // are not asked, and null means no adapter can handle the command.
            return CommandAdapterTypesList.FirstOrDefault(p => p.CanHandle(command));
        }
    }
}
