using System;
using System.Data;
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
using TELRARA.Persistence.Common.Services;
using Common.Logging;
using TELRARA.Persistence.Common.Domain;
using TELRARA.Persistence.Common.Domain.Instance;
using TELRARA.QUAVABEX.Common.Adapters.Domain;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Direct command adapter
    /// </summary>
    /// <seealso cref="ICommandAdapter"/>
    internal class DirectAdapter : ICommandAdapter
    {
        /// <summary>
        /// Logger instance
        /// </summary>
        private static readonly ILog loggerField = LogManager.GetLogger(typeof(DirectAdapter));

        /// <summary>
        /// Gets the Logger 
        /// </summary>
        protected static ILog Logger
        {
            get { return DirectAdapter.loggerField; }
        }

        /// <summary>
        /// Gets or sets the ConfigurationAdapter 
        /// </summary>
        protected IConfigurationAdapter ConfigurationAdapter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DbAdapterProvider 
        /// </summary>
        protected IDbAdapterProvider DbAdapterProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DbAdapter 
        /// </summary>
        protected IDbAdapter DbAdapter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the PersistenceServiceProvider 
        /// </summary>
        protected IDirectPersistenceServiceProvider PersistenceServiceProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ObjectContextExecutorServiceProvider 
        /// </summary>
        protected IObjectContextExecutorServiceProvider ObjectContextExecutorServiceProvider
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DirectAdapter"/> class.
        /// </summary>
        /// <param name="configurationAdapter"> The configuration adapter. </param>
        /// <param name="persistenceServiceProvider"> The persistence service provider. </param>
        /// <param name="dbAdapterProvider">The db adapter provider</param>
        /// <param name="objectContextExecutorServiceProvider">The object executor</param>
        public DirectAdapter(
            IConfigurationAdapter configurationAdapter,
            IDirectPersistenceServiceProvider persistenceServiceProvider,
            IDbAdapterProvider dbAdapterProvider,
            IObjectContextExecutorServiceProvider objectContextExecutorServiceProvider)
        {
            // All four dependencies are checked before any is stored, so a failed check leaves no
            // partly built adapter.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");
            ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");
            ValidationHelper.ValidateNotNullObject(objectContextExecutorServiceProvider, "objectContextExecutorServiceProvider");

            ConfigurationAdapter = configurationAdapter;
            DbAdapterProvider = dbAdapterProvider;
            // The DbAdapter is created once here and shared by every call and domain.
            // DbAdapterProvider must already be assigned, since this line reads it. Persistence
            // and executor services, by contrast, are created afresh on each call.
            DbAdapter = DbAdapterProvider.Create(configurationAdapter);
            PersistenceServiceProvider = persistenceServiceProvider;
            ObjectContextExecutorServiceProvider = objectContextExecutorServiceProvider;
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
            // Arguments are checked before the try block, so a null or empty argument fails with
            // the validation error and never reaches HandleException.
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");
            ValidationHelper.ValidateNotNullObject(context, "context");

            try
            {
                // Only the completion handler is taken from the context; nothing else in it is
                // used.
                return DoExecute(token, domain, command, parameters, context.Handler);
            }
            catch (Exception ex)
            {
                // Every failure passes through HandleException, which overrides may replace. When
                // an override returns normally, the original exception is rethrown.
                HandleException(ex);

                throw;
            }
        }

        /// <summary>
        /// Executes the given command
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">DataCommand to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <param name="handler">The command completion handler.</param>
        /// <exception cref="InvalidDataCommandException">
        /// When command is not valid for execution
        /// </exception>
        /// <returns>Base result</returns>
        protected virtual BaseResult DoExecute(SecurityToken token, string domain, DataCommand command, ParameterCollection parameters, Action<string, object> handler)
        {
            // The checks are repeated because DoExecute is virtual and subclasses may call it
            // without going through Execute.
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            // The command is rejected before any database or persistence work is done.
            if (!CanHandle(command))
            {
                throw new InvalidDataCommandException(command);
            }

            PaginatedObjectSelectDataCommand paginatedObjectSelectDataCommand = command as PaginatedObjectSelectDataCommand;

            // Paginated select is tested first, so a command that is also an
            // ObjectContextDataCommand takes the select path.
            if (paginatedObjectSelectDataCommand != null)
            {
                return ExecuteObjectSelectDataCommand(token, domain, command, parameters, handler);
            }

            ObjectContextDataCommand objectContextDataCommand =
                command as ObjectContextDataCommand;

            if (objectContextDataCommand != null)
            {
                return this.ExecuteObjectContextDataCommand(
                    token,
                    domain,
                    command,
                    parameters,
                    handler);
            }

            throw new InvalidDataCommandException(command);
        }

        /// <summary>
        /// Executes the given command
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <param name="handler">The command completion handler.</param>
        /// <returns>Base result</returns>
        protected virtual BaseResult ExecuteObjectSelectDataCommand(SecurityToken token, string domain, DataCommand command, ParameterCollection parameters, Action<string, object> handler)
        {
            // The same reader command feeds both queries below, so the rows and the total count
            // come from one generated SQL text.
            ReaderSqlDataCommand reader = GetReaderSqlDataCommand(token, domain, command, parameters);

            // Rows and count are fetched in two separate executions with the same parameters and
            // handler. The count command's value becomes the total, converted to long.
            ReaderResult rowsResult = DbAdapter.ExecuteReader(token, domain, DbAdapter.GetPaginatedCommand(token, domain, reader), parameters, handler);
            NonReaderResult countResult = DbAdapter.ExecuteNonReader(token, domain, DbAdapter.GetCountCommand(token, domain, reader), parameters, handler);

            return new PaginatedReaderResult(rowsResult, ConvertHelper.SafeObjectToLong(countResult.Value));
        }

        /// <summary>
        /// Executes the object context DDC.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="handler">The command completion handler.</param>
        /// <returns>Base result.</returns>
        protected virtual BaseResult ExecuteObjectContextDataCommand(
            SecurityToken token, 
            string domain,
            DataCommand command,
            ParameterCollection parameters,
            Action<string, object> handler)
        {
            // GetObjectContext has already loaded the context for command.Code, so Commit acts on
            // the loaded state.
            ObjectContext objectContext = this.GetObjectContext(
                token,
                domain,
                command,
                parameters);

            objectContext.Commit();

            return new NonQueryResult(command.Code, (object)"xxx");
        }

        /// <summary>
        /// Gets the reader SqlDataCommand
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for building</param>
        /// <returns>Reader SqlDataCommand</returns>
        protected virtual ReaderSqlDataCommand GetReaderSqlDataCommand(
            SecurityToken token,
            string domain,
            DataCommand command,
            ParameterCollection parameters)
        {
            // This guards direct calls from subclasses; from DoExecute only paginated commands
            // arrive here.
            PaginatedObjectSelectDataCommand paginatedObjectSelectDataCommand = command as PaginatedObjectSelectDataCommand;

            if (paginatedObjectSelectDataCommand == null)
                throw new InvalidDataCommandException(command);

            string[] aliases;
            // GetSqlText fills aliases, which are stored as ReturnAliases below.
            string sqlCommandText = GetSqlText(token, domain, paginatedObjectSelectDataCommand, parameters, out aliases);

            // The paging flag, parameter definitions and placeholders come from the command
            // itself. The parameters argument reaches only GetSqlText.
            ReaderSqlDataCommand readerSqlDataCommand = new ReaderSqlDataCommand
            {
                Code = command.Code,
                AddPagingParams = paginatedObjectSelectDataCommand.AddPagingParams,
                CommandText = sqlCommandText,
                CommandType = CommandType.Text,
                Name = command.Name,
                ParameterCollection = paginatedObjectSelectDataCommand.ParameterCollection,
                PlaceholdersCollection = paginatedObjectSelectDataCommand.PlaceholdersCollection,
                ReturnAliases = aliases,
            };

            return readerSqlDataCommand;
        }

        /// <summary>
        /// Gets the object context.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="command">The command.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns>Persistence object context.</returns>
        protected virtual ObjectContext GetObjectContext(
            SecurityToken token,
            string domain,
            DataCommand command,
            ParameterCollection parameters)
        {
            ObjectContextDataCommand setCommand = command as ObjectContextDataCommand;

            if (setCommand == null)
            {
                throw new InvalidDataCommandException(command);
            }

            // Both services are created for this call, and the DAL model is read from the
            // persistence service each time.
            IObjectContextExecutorService objectContextExecutorService = this.GetObjectContextExecutorService(domain);
            IDirectPersistenceService persistenceService = this.GetPersistenceService(domain);

            DALModel dalModel = persistenceService.GetRuntimeDALModel(token, domain);

            ObjectContext objectContext = 
                new ObjectContext(token, domain, objectContextExecutorService, dalModel);

            // Load must run before the context is returned, because callers such as
            // ExecuteObjectContextDataCommand commit it without loading.
            objectContext.Load(command.Code, parameters);

            return objectContext;
        }

        /// <summary>
        /// Determines whether this <see cref="ICommandAdapter"/> can handle the given 
        /// <paramref name="command"/>
        /// </summary>
        /// <param name="command">The <see cref="DataCommand"/> to be examined</param>
        /// <exception cref="ArgumentNullException">If command argument is null</exception>
        /// <returns>True if this adapter can handle a given <paramref name="command"/>, 
        /// False - otherwise </returns>
        public bool CanHandle(DataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");

            // Keep this in step with the branches in DoExecute. A type accepted here but not
            // dispatched there ends in InvalidDataCommandException.
            return command is PaginatedObjectSelectDataCommand ||
                command is ObjectContextDataCommand;
        }

        /// <summary>
        /// Purges the command result cache
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">DataCommand to purge cached result of</param>
        public void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
        {
        }

        /// <summary>
        /// Purges the entire domain execution result cache
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        public void PurgeDomainCache(SecurityToken token, string domain)
        {
            // A new persistence service is created for the purge, and the domain is passed on to
            // it.
            IDirectPersistenceService persistenceService = GetPersistenceService(domain);

            persistenceService.PurgeDomainCache(token, domain);
        }

        /// <summary>
        /// Gets the SQL text of the given set
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="command">Command to get SQL from</param>
        /// <param name="parameters">The parameters to use.</param>
        /// <param name="aliases">Output aliases</param>
        /// <returns>SQL text</returns>
        protected virtual string GetSqlText(
            SecurityToken token,
            string domain,
            PaginatedObjectSelectDataCommand command,
            ParameterCollection parameters,
            out string[] aliases)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            // An out parameter must be assigned on every path. This implementation supplies no
            // aliases, so ReturnAliases is null unless an override sets them.
            aliases = null;

            IDirectPersistenceService persistenceService = GetPersistenceService(domain);

            // Only command.Query drives the SQL; parameters is checked for null but not read.
            return persistenceService.GenerateSqlForObjectSelectQuery(token, domain, command.Query);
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
        /// <returns>True if command validation has succeeded, false otherwise</returns>
        public virtual bool Validate(
            SecurityToken token,
            string domain,
            string versionCode,
            DataCommand command,
            ParameterCollection parameters,
            out ValidationInfo validationInfo)
        {
            validationInfo = new ValidationInfo();

            return true;
        }

        /// <summary>
        /// Resolves the object reference identifier by unique key from any sort of database.
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Service domain</param>
        /// <param name="versionCode">The version code, if any</param>
        /// <param name="command">Command to execute</param>
        /// <param name="parameters">Parameters for command execution</param>
        /// <exception cref="InvalidOperationException">
        /// Always, since commands of this type cannot be resolved
        /// </exception>
        /// <returns>Object reference identifier if object was found successfully.
        /// Otherwise null is returned
        /// </returns>
        public virtual string Resolve(
            SecurityToken token, 
            string domain,
            string versionCode, 
            DataCommand command,
            ParameterCollection parameters)
        {
            throw new InvalidOperationException("Resolve could not be applied to command of this type");
        }

        /// <summary>
        /// Disconnects this <see cref="ICommandAdapter"/> implementation
        /// </summary>
        public virtual void Disconnect()
        {
            // Do nothing
        }

        /// <summary>
        /// Gets the persistence service to be used by this adapter
        /// </summary>
        /// <param name="domain">The domain for which the service should be created.</param>
        /// <returns>A preconfigured persistence service</returns>
        protected virtual IDirectPersistenceService GetPersistenceService(string domain)
        {
            // The domain is required but does not select the service; every domain gets one built
            // from the same ConfigurationAdapter.
            ValidationHelper.ValidateNotNullString(domain, "domain");

            return this.PersistenceServiceProvider.Create(this.ConfigurationAdapter);
        }

        /// <summary>
        /// Gets the object context executor service to be used by this adapter
        /// </summary>
        /// <param name="domain">The domain for which the service should be created.</param>
        /// <returns>A preconfigured object executor context service</returns>
        protected virtual IObjectContextExecutorService GetObjectContextExecutorService(string domain)
        {
            // The same rule applies as in GetPersistenceService: domain is checked, and the
            // service comes from ConfigurationAdapter alone.
            ValidationHelper.ValidateNotNullString(domain, "domain");

            return this.ObjectContextExecutorServiceProvider.Create(this.ConfigurationAdapter);
        }

        /// <summary>
        /// Common exception handler
        /// </summary>
        /// <param name="exception">Exception to be analyzed</param>
        protected virtual void HandleException(Exception exception)
        {
            throw exception;
        }
    }
}
