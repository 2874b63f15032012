using System;
using System.Collections.Generic;
using System.IO;

using TELRARA.Config.Common.Services;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Spring;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Common.Adapters;
using TELRARA.Persistence.Query.Adapters;
using TELRARA.Messaging.Common.Services;
using TELRARA.Audit.Common.Services;
using TELRARA.Messaging.Common.Domain;
using TELRARA.Messaging.Common.Domain.Exceptions;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Common.Domain.Placeholders;
using TELRARA.Audit.Common.Domain.Store;
using TELRARA.Audit.Common.Domain.Message;
using TELRARA.QUAVABEX.Common.Messages;
using TELRARA.Framework.Security;

using TELRARA.QUAVABEX.Common.Services;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using IStoreAdapter = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapter;
using IStoreAdapterProvider = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapterProvider;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Exceptions;
using Braverex.Localization.Common;
using TELRARA.QUAVABEX.Common.Httpclient;

namespace TELRARA.QUAVABEX.Services
{
	#region DataService class

	/// <summary>
	/// Data service. This service gets datacommand and executes it through a specific adapter
	/// </summary>
	public class DataService
		: BaseService, IDataService
	{
		#region Public properties

		/// <summary>
		/// Providers rather than adapters are kept, and each Get helper builds a fresh adapter from
		/// the current configuration adapter.
		/// </summary>
		internal ICommandAdapterProvider CommandAdapterProvider { get; set; }
		internal IStoreAdapterProvider StoreAdapterProvider { get; set; }
		protected IMessagingServiceProvider MessagingServiceProvider { get; set; }
		protected IAuditMessageServiceProvider AuditMessageServiceProvider { get; set; }

		#endregion
		#region Init

		/// <summary>
		/// Initializes a new instance of the <see cref="DataService"/> class.
		/// </summary>
		/// <param name="configurationAdapter">Configuration adapter.</param>
		/// <param name="commandAdapterProvider">Command adapter provider.</param>
		/// <param name="storeAdapterProvider">Store adapter provider.</param>
		public DataService(IConfigurationAdapter configurationAdapter, ICommandAdapterProvider commandAdapterProvider, IStoreAdapterProvider storeAdapterProvider, IMessagingServiceProvider messagingServiceProvider, IAuditMessageServiceProvider auditMessageServiceProvider)
			: base(configurationAdapter)
		{
			// Checked once here so the Get helpers can use the providers without null checks.
			ValidationHelper.ValidateNotNullObject(commandAdapterProvider, "commandAdapterProvider");
			ValidationHelper.ValidateNotNullObject(storeAdapterProvider, "storeAdapterProvider");
			ValidationHelper.ValidateNotNullObject(messagingServiceProvider, "messagingServiceProvider");
			ValidationHelper.ValidateNotNullObject(auditMessageServiceProvider, "auditMessageServiceProvider");

			CommandAdapterProvider = commandAdapterProvider;
			StoreAdapterProvider = storeAdapterProvider;
			MessagingServiceProvider = messagingServiceProvider;
			AuditMessageServiceProvider = auditMessageServiceProvider;
		}

		#endregion
		#region Public methods

		/// <summary>
		/// Common method to put all default execute operations together.
		/// It is used as default implementation in all overloads of Execute method.
		/// </summary>
		/// <param name="token"></param>
		/// <param name="versionCode"></param>
		/// <param name="commandName"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public BaseResult Execute(SecurityToken token, string domain, string versionCode, string commandName, ParameterCollection parameters)
		{
			// Validation runs before the timing mark and outside the try, so bad arguments throw
			// as they are, unwrapped and with no elapsed-time entry.
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);
			ValidateParameters(parameters);

			DateTime start = GetStartMark("Retrieve");

			// Get store adapter
			try
			{
				IStoreAdapter storeAdapter = this.GetStoreAdapter();

				// First get data command
				bool useCache = !String.IsNullOrEmpty(versionCode);
				// A null or empty versionCode turns the store cache off for this lookup.
				DataCommand dataCommand = storeAdapter.GetDataCommand(token, domain, versionCode, commandName, useCache);

				// Goes through the public array overload, which validates and times again, so one
				// call writes two D1900006 entries.
				return this.Execute(token, domain, new DataCommand[] { dataCommand }, parameters);
			}
			catch (Exception ex)
			{
				// HandleException throws a DataServiceException for everything except
				// DataSourceNotFoundException and InvalidDataSourceException. Only those two reach
				// the rethrow unchanged.
				HandleException(ex);
				throw;
			}
			finally
			{
				// Runs on failure too, so the time is logged either way.
				LogElapsedTime(LocManager.LogsDebug.D1900006, start);
			}
		}

		/// <summary>
		/// Common method to put all default execute operations together.
		/// It is used as default implementation in all overloads of Execute method.
		/// </summary>
		/// <param name="context"></param>
		/// <param name="token"></param>
		/// <param name="versionCode"></param>
		/// <param name="commandName"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, string versionCode, string commandName, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);
			ValidateParameters(parameters);

			DateTime start = GetStartMark("Retrieve");

			// Get store adapter
			try
			{
				IStoreAdapter storeAdapter = this.GetStoreAdapter();

				// First get data command
				bool useCache = !String.IsNullOrEmpty(versionCode);
				DataCommand dataCommand = storeAdapter.GetDataCommand(token, domain, versionCode, commandName, useCache);

				// Uses the caller's context as it is. TOKEN, DOMAIN and parameter keys are not
				// added, unlike the token-only DoExecute.
				return this.DoExecute(context, token, domain, new DataCommand[] { dataCommand }, parameters);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900006, start);
			}
		}

		/// <summary>
		/// Overrides basic Execute method semantics to execute array of specified IDataCommand-s. This implementation
		/// gets the IDataAdapter retrieved from the specified IDataAdapterProvider and delegates command execution to it.
		/// </summary>
		/// <param name="dataCommands"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public BaseResult Execute(SecurityToken token, string domain, DataCommand[] dataCommands, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateParameters(parameters);
			ValidationHelper.ValidateNotNullObject(dataCommands, "dataCommands");

			DateTime start = GetStartMark("Retrieve");

			try
			{
				return this.DoExecute(token, domain, dataCommands, parameters);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900006, start);
			}
		}

		/// <summary>
		/// Sends a rule execution request to the messaging service
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="token"></param>
		/// <param name="commandName"></param>
		/// <returns></returns>
		public BaseResult ExecuteAsync(SecurityToken token, string domain, string commandName, ParameterCollection parameters, string asyncCallback, string dataParamName, string statusParamName, CallbackType callbackDataType, HTTPMethod method)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);
			ValidateParameters(parameters);
			DateTime start = GetStartMark("RetrieveAsync");

			try
			{
				// Only queues the request and returns an EmptyResult; nothing is executed here.
				return this.DoExecuteAsync(token, domain, commandName, parameters, asyncCallback, dataParamName, statusParamName, callbackDataType, method);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900007, start);
			}
		}

		protected BaseResult DoExecuteAsync(SecurityToken token, string domain, string commandName, ParameterCollection parameters, string asyncCallback, string dataParamName, string statusParamName, CallbackType callbackDataType, HTTPMethod method)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);
			ValidateParameters(parameters);

			try
			{
				// Get messaging service
				IMessagingService service = this.GetMessagingService(domain);

				// Send rule execution request
				string messageid = Guid.NewGuid().ToString();
				// The token is stored as a string and the whole request is XML-serialized, so
				// every parameter value must serialize to XML.
				RuleExecutionRequest inputMessage = new RuleExecutionRequest()
				{
					Token = SecurityToken.GetSecurityTokenAsString(token),
					Domain = domain,
					CommandName = commandName,
					Parameters = parameters,
					AsyncCallback = asyncCallback,
					DataParamName = dataParamName,
					StatusParamName = statusParamName,
					CallbackDataType = callbackDataType,
					HttpMethod = method
				};
				var request = new SendMessageRequest()
				{
					Domain = domain,
					MessageId = messageid,
					MessageType = "execute.rule",
					MessageData = SerializationHelper.GetObjectXmlSerializationText(inputMessage)
				};
				service.SendMessage(domain, request);

				return new EmptyResult(commandName);
			}
			catch (Exception ex)
			{
				// Most failures are already wrapped by HandleException here. ExecuteAsync's own
				// catch then wraps that DataServiceException once more.
				HandleException(ex);
				throw;
			}
		}

		/// <summary>
		/// Executes the command and, if AsyncCallback is not empty, sends the result to the callback.
		/// </summary>
		/// <param name="parameters"></param>
		/// <param name="token"></param>
		/// <param name="commandName"></param>
		/// <returns></returns>
		public void EndExecuteAsync(SecurityToken token, string domain, string commandName, ParameterCollection parameters, string asyncCallback, string dataParamName, string statusParamName, CallbackType callbackDataType, HTTPMethod method)
		{
			ValidateToken(token);
			ValidateDataCommand(commandName);
			ValidateParameters(parameters);

			DateTime start = GetStartMark("EndRetrieveAsync");

			try
			{
				// Any failure in lookup, execution or serialization becomes a status "false"
				// callback instead of an exception. A success callback that throws also lands here
				// and triggers a second, failing callback.
				try
				{
					IStoreAdapter storeAdapter = this.GetStoreAdapter();
					// Always uses an empty versionCode and the four-argument lookup, unlike the
					// cache switch used by Execute.
					DataCommand selectCommand = storeAdapter.GetDataCommand(token, domain, String.Empty, commandName);

					BaseResult result = this.DoExecute(token, domain, new DataCommand[] { selectCommand }, parameters);
					// XML is built first even for JSON callbacks, so a ToXml failure also fails a
					// JSON callback.
					String data = result.ToXml().ToString();
					if (callbackDataType == CallbackType.Json)
					{
						data = JsonHelper.SerializeToJson(result);
					}
					Dictionary<string, string> dict = new Dictionary<string, string>();
					// A null name leaves its entry out. If both names are equal, the status value
					// overwrites the data.
					if (dataParamName != null)
					{
						dict[dataParamName] = data;
					}
					if (statusParamName != null)
					{
						dict[statusParamName] = "true";
					}

					// Without a callback the command still runs and its result is dropped.
					if (!string.IsNullOrEmpty(asyncCallback))
					{
						this.CallSyncMethod(token, method, asyncCallback, dict);
					}
				}
				catch (Exception ex)
				{
					Dictionary<String, string> dict = new Dictionary<string, string>();
					if (dataParamName != null)
					{
						// ex.ToString() carries the exception type, message, inner exceptions and
						// stack trace.
						dict[dataParamName] = ex.ToString();
					}
					if (statusParamName != null)
					{
						dict[statusParamName] = "false";
					}

					if (!string.IsNullOrEmpty(asyncCallback))
					{
						this.CallSyncMethod(token, method, asyncCallback, dict);
					}
				}
			}
			catch (Exception ex)
			{
				// Reached only when building or sending the failure callback throws.
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900008, start);
			}
		}

		/// <summary>
		/// Common method to execute a ruleobject command
		/// </summary>
		/// <param name="token"></param>
		/// <param name="domain"></param>
		/// <param name="ruleObjectCode"></param>
		/// <param name="eventCode"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		public BaseResult ExecuteRuleObject(SecurityToken token, string domain, string ruleObjectCode, string eventCode, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidationHelper.ValidateNotNullString(ruleObjectCode, "ruleObjectCode");
			ValidationHelper.ValidateNotNullString(eventCode, "eventCode");
			ValidateParameters(parameters);

			DateTime start = GetStartMark("Retrieve");

			// Created outside the try, so a failure here is neither wrapped nor timed.
			IStoreAdapter storeAdapter = this.GetStoreAdapter();
			try
			{
				// Every command of the rule object runs in order, and the results land in one
				// composite.
				DataCommand[] dataCommands = storeAdapter.GetRuleObjectCommands(token, domain, ruleObjectCode, eventCode);
				return this.DoExecute(token, domain, dataCommands, parameters);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900009, start);
			}
		}

		/// <summary>
		/// Overload basic Execute method semantics to execute array of specified IDataCommand-s. This implementation
		/// delegates concrete actio to protected DoExecute(IDataCommand[] dataCommands,ParameterCollection collection)
		/// method what allows to execute NOT-implemented command types - such as non-Sql or in-memory object and subclass
		/// it overriding it.
		/// </summary>
		/// <param name="dataCommands"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		protected virtual BaseResult DoExecute(SecurityToken token, string domain, DataCommand[] commands, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);

			ValidateParameters(parameters);
			ValidationHelper.ValidateNotNullObject(commands, "commands");

			// Create context
			ExecutionContext context = new ExecutionContext(this);
			// TOKEN and DOMAIN go in first, so a parameter named "token" or "domain" in any case
			// overwrites them. Of names differing only by case, the last one wins.
			context.Context["TOKEN"] = token;
			context.Context["DOMAIN"] = domain;
			foreach (Parameter parameter in parameters)
			{
				context.Context[parameter.Name.ToUpper()] = parameter.Value;
			}

			return this.DoExecute(context, token, domain, commands, parameters);
		}

		/// <summary>
		/// Overload basic Execute method semantics to execute array of specified IDataCommand-s. This implementation
		/// delegates concrete actio to protected DoExecute(IDataCommand[] dataCommands,ParameterCollection collection)
		/// method what allows to execute NOT-implemented command types - such as non-Sql or in-memory object and subclass
		/// it overriding it.
		/// </summary>
		/// <param name="dataCommands"></param>
		/// <param name="parameters"></param>
		/// <returns></returns>
		protected virtual BaseResult DoExecute(ExecutionContext context, SecurityToken token, string domain, DataCommand[] commands, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);

			ValidateParameters(parameters);
			ValidationHelper.ValidateNotNullObject(commands, "commands");

			// Retrieve command adapter
			ICommandAdapter commandAdapter = this.GetCommandAdapter();

			// This container will host results
			CompositeResult compositeResult = new CompositeResult();

			// Iterate command collection and execute each
			foreach (DataCommand dataCommand in commands)
			{
				// Commands run in order and share one context, so a later command sees the outputs
				// that earlier ones stored.
				try
				{
					if (dataCommand.IsAsync)
					{
						// The command's own parameters are merged into a copy, leaving the
						// caller's collection unchanged.
						ParameterCollection internalParameters = new ParameterCollection(parameters);
						if (dataCommand is BaseDataCommand)
						{
							internalParameters.Merge((dataCommand as BaseDataCommand).ParameterCollection);
						}

						// Queued with no callback and null parameter names. No result is added and
						// no audit is written for it here.
						this.DoExecuteAsync(token, domain, dataCommand.Code, internalParameters, null, null, null, CallbackType.Json, HTTPMethod.Get);
					}
					else
					{
						// Replaced for each command. Outputs are stored as upper-cased "code.key",
						// so code "getUser" with key "id" gives "GETUSER.ID". Empty keys are
						// dropped.
						context.Handler = delegate(string key, object value) {
							if (!String.IsNullOrEmpty(key))
							{
								context.Context[String.Format("{0}.{1}", dataCommand.Code, key).ToUpper()] = value;
							}
						};

						// Execute command
						BaseResult result = commandAdapter.Execute(context, token, domain, dataCommand, parameters);

						// Add result to container
						compositeResult.Add(result);

						// Audit rule execution
						this.AuditExecuteRule(token, domain, dataCommand, parameters, true, String.Empty);
					}
				}
				catch (Exception ex)
				{
					// dataCommand is null only when the array holds a null entry, and auditing is
					// skipped then. If the success audit throws, the command is audited again here
					// as a failure.
					if (dataCommand != null)
					{
						// Audit rule execution
						this.AuditExecuteRule(token, domain, dataCommand, parameters, false, ex.Message);
					}

					HandleException(ex);
					// The first failure ends the batch. Earlier results are discarded, while async
					// commands already queued stay queued.
					throw;
				}
			}

			// Empty when the array is empty or every command is async.
			return compositeResult;
		}

		/// <summary>
		/// Implementation of IValidate
		/// </summary>
		/// <param name="commandName"></param>
		/// <param name="commandType"></param>
		/// <param name="body"></param>
		/// <param name="parameters"></param>
		/// <param name="validationInfo"></param>
		/// <returns></returns>
		public bool Validate(SecurityToken token, string domain, string versionCode, string commandName, String commandType, String body, ParameterCollection parameters, out ValidationInfo validationInfo)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);
			ValidateParameters(parameters);

			DateTime start = GetStartMark(LocManager.LogsDebug.D1900013);
			try
			{
				return this.DoValidate(token, domain, versionCode, this.GetCommandOrDefault(token, domain, versionCode, commandName, commandType, body), parameters, out validationInfo);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900014, start);
			}
		}

		/// <summary>
		/// Implementation of IValidate
		/// </summary>
		/// <param name="commandName"></param>
		/// <param name="commandType"></param>
		/// <param name="body"></param>
		/// <param name="parameters"></param>
		/// <param name="validationInfo"></param>
		/// <returns></returns>
		protected virtual bool DoValidate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateParameters(parameters);
			ValidationHelper.ValidateNotNullObject(command, "command");
			// Retrieve command adapter
			ICommandAdapter commandAdapter = this.GetCommandAdapter();
			return commandAdapter.Validate(token, domain, versionCode, command, parameters, out validationInfo);
		}

		public String Resolve(SecurityToken token, string domain, string versionCode, string commandName, String commandType, String body, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);

			DateTime start = GetStartMark(LocManager.LogsDebug.D1900016);
			try
			{
				return this.DoResolve(token, domain, versionCode, this.GetCommandOrDefault(token, domain, versionCode, commandName, commandType, body), parameters);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900017, start);
			}
		}

		protected virtual String DoResolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidationHelper.ValidateNotNullObject(command, "command");
			// Retrieve command adapter
			ICommandAdapter commandAdapter = this.GetCommandAdapter();
			return commandAdapter.Resolve(token, domain, versionCode, command, parameters);
		}

		/// <summary>
		/// Execute needed to PurgeCache
		/// Retrieves the data adapter by data adapter type and calls the Purge cache method
		/// </summary>
		public void PurgeCommandCache(SecurityToken token, string domain, string versionCode, string commandName)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			ValidateDataCommand(commandName);
			DateTime start = GetStartMark("PurgeCommandCache");
			try
			{
				IStoreAdapter storeAdapter = this.GetStoreAdapter();
				// First get data command to purge
				DataCommand dataCommand = storeAdapter.GetDataCommand(token, domain, versionCode, commandName, true);
				// The command is read before either purge, possibly from the store cache, so both
				// purges work on the same object. The store entry is cleared last.
				this.DoPurgeCommandsCache(token, domain, new DataCommand[] { dataCommand });
				storeAdapter.PurgeCommandCache(token, domain, dataCommand);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900012, start);
			}
		}

		/// <summary>
		/// Retrieves the data adapter by data adapter type and calls the Purge cache method
		/// </summary>
		public void PurgeDomainCache(SecurityToken token, string domain)
		{
			ValidateToken(token);
			ValidateDomain(domain);
			DateTime start = GetStartMark(LocManager.LogsDebug.D1900011);
			// Created outside the try, so failures here are not wrapped or timed.
			IStoreAdapter storeAdapter = this.GetStoreAdapter();
			ICommandAdapter commandAdapter = this.GetCommandAdapter();
			try
			{
				// If the store purge throws, the command adapter cache is left as it was.
				storeAdapter.PurgeDomainCache(token, domain);
				commandAdapter.PurgeDomainCache(token, domain);
			}
			catch (Exception ex)
			{
				HandleException(ex);
				throw;
			}
			finally
			{
				LogElapsedTime(LocManager.LogsDebug.D1900011, start);
			}
		}

		/// <summary>
		/// Purge command cache.
		/// </summary>
		/// <param name="commands"></param>
		protected virtual void DoPurgeCommandsCache(SecurityToken token, string domain, DataCommand[] commands)
		{
			ValidateToken(token);
			ValidateDomain(domain);

			ValidationHelper.ValidateNotNullObject(commands, "commands");

			// Retrieve command adapter
			ICommandAdapter commandAdapter = this.GetCommandAdapter();

			foreach (DataCommand command in commands)
			{
				try
				{
					// Null entries are skipped rather than rejected.
					if (command != null)
					{
						commandAdapter.PurgeCommandCache(token, domain, command);
					}
				}
				catch (Exception ex)
				{
					HandleException(ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Gets the runtimeconfiguration service.
		/// </summary>
		/// <returns></returns>
		public IRuntimeConfigurationService GetRuntimeConfigurationService(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			// Retrieve configuration adapter
			IConfigurationAdapter configurationAdapter = this.GetConfigurationAdapterByDomain(domain);

			// Resolved by name from the Spring context on every call.
			IRuntimeConfigurationServiceProvider runtimeConfigurationServiceProvider = SpringApplicationContext.Resolve<IRuntimeConfigurationServiceProvider>("runtimeConfigurationService");
			return runtimeConfigurationServiceProvider.Create(configurationAdapter);
		}

		/// <summary>
		/// Gets the configuration adapter by domain.
		/// </summary>
		/// <param name="domain">Domain.</param>
		/// <returns></returns>
		protected virtual IConfigurationAdapter GetConfigurationAdapterByDomain(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			// Retrieve config installation provider
			TELRARA.TenantRegistry.Common.Adapters.Interfaces.ITenantRegistryConfigurationAdapterProvider configurationAdapterProvider = SpringApplicationContext.Resolve<TELRARA.TenantRegistry.Common.Adapters.Interfaces.ITenantRegistryConfigurationAdapterProvider>("tenantRegistryConfigurationAdapter");
			return configurationAdapterProvider.CreateInstallationByDomain(domain);
		}

		/// <summary>
		/// Gets the command.
		/// </summary>
		/// <returns></returns>
		protected virtual DataCommand GetCommandOrDefault(SecurityToken token, string domain, string versionCode, String commandName, String commandType, String body)
		{
			IStoreAdapter storeAdapter = this.GetStoreAdapter();
			// "none" is matched ignoring case but "null" only exactly. So "NONE" builds an inline
			// command, while "NULL" is looked up in the store.
			if (!String.IsNullOrEmpty(commandName) && String.Compare("none", commandName, true) != 0
				&& 0 != String.Compare("null", commandName))
			{
				bool useCache = !String.IsNullOrEmpty(versionCode);
				return storeAdapter.GetDataCommand(token, domain, versionCode, commandName, useCache);
			}
			else
			{
				// The commandType string is converted with RuleType.Default as the fallback value.
				TELRARA.Config.Common.Domain.Rule.RuleType type = ConvertHelper.SafeStringToEnum<TELRARA.Config.Common.Domain.Rule.RuleType>(commandType, TELRARA.Config.Common.Domain.Rule.RuleType.Default);
				return storeAdapter.CreateDataCommand(token, domain, versionCode, commandName, type, body);
			}
		}

		#endregion

		#region Private auxilliary methods

		/// <summary>
		/// Gets the command adapter.
		/// </summary>
		/// <returns></returns>
		protected virtual ICommandAdapter GetCommandAdapter()
		{
			// Creates a new adapter on each call; DoExecute keeps one for its whole batch.
			return this.CommandAdapterProvider.Create(this.GetConfigurationAdapter());
		}

		/// <summary>
		/// Gets the store adapter.
		/// </summary>
		/// <returns></returns>
		protected virtual IStoreAdapter GetStoreAdapter()
		{
			return this.StoreAdapterProvider.CreateStoreAdapter(this.GetConfigurationAdapter());
		}

		/// <summary>
		/// Validates the data source.
		/// </summary>
		/// <param name="dataSource"></param>
		protected virtual void ValidateDataSource(string dataSource)
		{
			ValidationHelper.ValidateNotNullString(dataSource, "dataSource");
		}

		/// <summary>
		/// Validates the data adapter.
		/// </summary>
		/// <param name="dataAdapter"></param>
		protected virtual void ValidateDataAdapter(string dataAdapter)
		{
			ValidationHelper.ValidateNotNullString(dataAdapter, "dataAdapter");
		}

		/// <summary>
		/// Validates the data command.
		/// </summary>
		/// <param name="dataCommand"></param>
		protected virtual void ValidateDataCommand(string dataCommand)
		{
			ValidationHelper.ValidateNotNullString(dataCommand, "dataCommand");
		}

		/// <summary>
		/// Validates the parameters.
		/// </summary>
		/// <param name="parameters"></param>
		protected virtual void ValidateParameters(ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(parameters, "parameters");
		}

		/// <summary>
		/// Call a Sync method
		/// </summary>
		/// <param name="token"></param>
		/// <param name="method"></param>
		/// <param name="asyncCallback"></param>
		/// <param name="dict"></param>
		protected void CallSyncMethod(SecurityToken token, HTTPMethod method, string asyncCallback, Dictionary<string, string> dict)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(asyncCallback, "asyncCallback");
			ValidationHelper.ValidateNotNullObject(dict, "dict");

			// For Post only the token is put into the URL, as "t", and the data and status entries
			// go to the POST call. Any response is read and ignored.
			if (method == HTTPMethod.Post)
			{
				// Create asyncCallback 
				asyncCallback = UriHelper.RewriteUri(asyncCallback, new Dictionary<String, String>() { { "t", token.GetSecurityTokenAsString() } });

				string response = String.Empty;
				WebHelper.GetWebResponsePostAsString(asyncCallback, dict, out response);
			}
			else if (method == HTTPMethod.Get)
			{
				// This writes into the caller's dictionary, so a data or status parameter named
				// "t" is replaced by the token. An existing "t" in the URL is replaced as well.
				dict["t"] = token.GetSecurityTokenAsString();
				// Create asyncCallback 
				asyncCallback = UriHelper.RewriteUri(asyncCallback, dict);

				string response = String.Empty;
				WebHelper.GetWebResponseAsString(asyncCallback, out response);
			}
			else
			{
				// Reachable only with a value outside the enum, such as a cast integer.
				throw new InvalidOperationException(String.Format("Method type '{0}' is not supported", method));
			}
		}

		/// <summary>
		/// Handles the exception.
		/// </summary>
		/// <param name="exception"></param>
		protected override void HandleException(Exception exception)
		{
			// Never returns normally for other exceptions. For the two data source exceptions it
			// returns, so every caller must follow it with "throw;".
			if (!(exception is DataSourceNotFoundException) && !(exception is InvalidDataSourceException))
			{
				throw new DataServiceException("Unhandled data service exception.", exception);
			}
		}

		/// <summary>
		/// Gets the messaging service.
		/// </summary>
		/// <returns></returns>
		protected virtual IMessagingService GetMessagingService(string domain)
		{
			// The domain is checked, but the service is built from this service's own
			// configuration adapter.
			ValidationHelper.ValidateNotNullString(domain, "domain");

			return this.MessagingServiceProvider.CreateMessagingService(this.GetConfigurationAdapter());
		}

		/// <summary>
		/// Audits the execute rule.
		/// </summary>
		/// <param name="token"></param>
		/// <param name="domain"></param>
		/// <param name="dc"></param>
		/// <param name="success"></param>
		/// <param name="errorMessage"></param>
		protected virtual void AuditExecuteRule(SecurityToken token, string domain, DataCommand dc, ParameterCollection parameters, bool success, string errorMessage)
		{
			// Build and send message
			IAuditMessageService service = this.GetAuditMessagingService();
			// A null token is tolerated here; dc must not be null.
			ExecuteRuleMessage message = new ExecuteRuleMessage()
			{
				Domain = domain,
				Token = token != null ? SecurityToken.GetSecurityTokenAsString(token) : null,
				Event = new AuditEvent()
				{
					Type = AuditEventType.ExecuteRule,
					Domain = domain,
					CreatedBy = (token != null ? token.Login : String.Empty),
					CreatedDate = DateTime.Now,
					UserHostAddress = String.Empty,
					UserHostName = String.Empty,
					ServerName = String.Empty,
					ServiceName = String.Empty,
					Items = new AuditEventItemCollection(),
					ErrorMessage = errorMessage
				},
				Rule = new AuditRule()
				{
					DataCommandType = dc.GetType().ToString(),
					Name = dc.Name,
					Parameters = new AuditRuleParameterCollection(),
					Success = success
				}
			};
			// The message code is copied from the event only after UpdateCode has set it.
			message.Event.UpdateCode();
			message.Code = message.Event.Code;
			if (dc is BaseDataCommand)
			{
				BaseDataCommand bdc = dc as BaseDataCommand;
				message.Rule.CommandText = bdc.CommandText;
				if (bdc.Placeholders != null)
				{
					// Placeholders are recorded as text input entries, ahead of the call
					// parameters.
					foreach (Placeholder ph in bdc.Placeholders)
					{
						message.Rule.Parameters.Add(new AuditRuleParameter()
						{
							IsPlaceholder = true,
							Name = ph.Name,
							Value = ph.Value,
							Alias = ph.Alias,
							Direction = System.Data.ParameterDirection.Input,
							SourceVersion = System.Data.DataRowVersion.Default,
							Type = ParameterType.btype_text
						});
					}
				}
			}
			if (parameters != null)
			{
				foreach (Parameter p in parameters)
				{
					message.Rule.Parameters.Add(new AuditRuleParameter()
					{
						IsPlaceholder = false,
						Type = p.Type,
						DefaultValue = p.DefaultValue,
						Direction = p.Direction,
						IsNullable = p.IsNullable,
						IsRequired = p.IsRequired,
						LikeMask = p.LikeMask,
						Name = p.Name,
						Size = p.Size,
						SourceColumn = p.SourceColumn,
						SourceVersion = p.SourceVersion,
						Value = p.Value == System.DBNull.Value ? null : p.Value
					});
				}
			}
			service.ExecuteRule(domain, message);
		}

		/// <summary>
		/// Gets the audit messaging service.
		/// </summary>
		/// <returns></returns>
		protected virtual IAuditMessageService GetAuditMessagingService()
		{
			return this.AuditMessageServiceProvider.Create(this.GetConfigurationAdapter());
		}

		#endregion
	}

	#endregion
}
