using System;
using System.Collections.Generic;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Placeholders;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Framework.Security;
using TELRARA.Framework.Spring;
using TELRARA.Config.Common.Services;
using System.Linq;
using TELRARA.Persistence.Query.Common;
using Parameter = TELRARA.Framework.Service.Parameters.Parameter;
using TELRARA.Framework.Service.Adapters.Interfaces;
using IStoreAdapter = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapter;
using TELRARA.TenantRegistry.Common.Adapters.Interfaces;


namespace TELRARA.QUAVABEX.Adapters.Store
{
	/// <summary>
	/// An adapter class for Configuration stored in Database.
	/// </summary>
	internal class ConfigurationStoreAdapter : IStoreAdapter
	{
		/// <summary>
		/// Static, so every instance of this class shares one lock around Spring.NET object factory
		/// creation.
		/// </summary>
		private static readonly object _lock = "ConfigurationStoreAdapterLock";

		#region Properties

		internal IRuntimeConfigurationServiceProvider RuntimeConfigurationServiceProvider { get; set; }

		#endregion Properties

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigurationStoreAdapter"/> class.
		/// </summary>
		/// <param name="runtimeConfigurationServiceProvider">The runtime configuration service provider.</param>
		public ConfigurationStoreAdapter(IRuntimeConfigurationServiceProvider runtimeConfigurationServiceProvider)
		{
			ValidationHelper.ValidateNotNullObject(runtimeConfigurationServiceProvider, "runtimeConfigurationServiceProvider");

			this.RuntimeConfigurationServiceProvider = runtimeConfigurationServiceProvider;
		}


		#region IStoreAdapter members

		/// <summary>
		/// Gets a DataCommand from the cache/store.
		/// </summary>
		/// <param name="token">
		/// The security token information used to call the method which must 
		/// contain contextual information associated to the current session.
		/// </param>
		/// <param name="domain">The domain code from which the command must be retrieved.</param>
		/// <param name="versionCode">The code of the version whose workflow will be retrieved.</param>
		/// <param name="dataCommandCode">The code of the DataCommand.</param>
		/// <returns>
		/// The <see cref="DataCommand"/> matching the <paramref name="dataCommandCode"/>.
		/// </returns>
		public DataCommand GetDataCommand(SecurityToken token, string domain, string versionCode, string dataCommandCode)
		{
			// Uses the runtime behaviour, where eager flows are not ignored.
			return GetDataCommand(token, domain, versionCode, dataCommandCode, false);
		}

		/// <summary>
		/// Get the specified data command based on the rules configuration in the database
		/// </summary>
		/// <param name="token">
		/// The security token information used to call the method which must 
		/// contain contextual information associated to the current session.
		/// </param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The code of the version.</param>
		/// <param name="dataCommandCode">The code of the data command.</param>
		/// <param name="isDesigntime">if set to <c>true</c> it means that the call is performed 
		/// from Usage designer and the eager flows will be ignored.</param>
		/// <returns>data command</returns>
		public virtual DataCommand GetDataCommand(SecurityToken token, string domain, string versionCode, string dataCommandCode, bool isDesigntime)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(dataCommandCode, "dataCommandCode");

			Rule rule = GetRule(token, domain, versionCode, dataCommandCode, isDesigntime);

			return CreateDataCommand(rule);
		}

		/// <summary>
		/// Creates the data command.
		/// </summary>
		/// <param name="token">The security token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="versionCode">The version code.</param>
		/// <param name="dataCommandCode">The data command code.</param>
		/// <param name="ruleType">Type of the rule (Csharp, SQL, etc).</param>
		/// <param name="body">The body.</param>
		/// <returns>
		/// Created command
		/// </returns>
		public DataCommand CreateDataCommand(SecurityToken token, string domain, string versionCode, string dataCommandCode, RuleType ruleType, string body)
		{
			// A fresh GUID serves as code, local code and name, so every ad-hoc command is
			// distinct. For example, two calls with the same body give two different codes.
			string cmdName = Guid.NewGuid().ToString();
			Rule rule = new Rule
			{
				Body = body,
				Code = cmdName,
				IsAsync = false,
				LocalCode = cmdName,
				Name = cmdName,
				Type = ruleType,
			};

			// Only the keys are used. Each placeholder known for the token and domain is declared
			// with Placeholder behaviour, which AddDataCommandParameters maps to a placeholder
			// rather than a bound parameter.
			Dictionary<string, object> placeholderValues = ParameterHelper.GetPlaceholderValues(token, domain);
			foreach (var parameter in placeholderValues.Keys)
			{
				rule.AddParameter(new RuleParameter
				{
					BaseType = ParameterType.btype_text,
					Behavior = RuleParameterBehavior.Placeholder,
					Code = parameter,
					Name = parameter
				});
			}

			return CreateDataCommand(rule);
		}

		#endregion IStoreAdapter members

		/// <summary>
		/// Gets the rule.
		/// </summary>
		/// <param name="token">
		/// The security token information used to call the method which must 
		/// contain contextual information associated to the current session.
		/// </param>
		/// <param name="domain">The domain code from which the rule will be retrieved.</param>
		/// <param name="versionCode">The code of the version whose workflow will be retrieved.</param>
		/// <param name="dataCommandCode">The code of the data command.</param>
		/// <param name="isDesigntime">if set to <c>true</c>  it means that the call is performed from 
		/// Usage designer and the eager flows will be ignored.</param>
		/// <returns>The <see cref="Rule"/> matching the <paramref name="dataCommandCode"/>.</returns>
		/// <exception cref="ArgumentNullException">dataCommandCode</exception>
		protected virtual Rule GetRule(SecurityToken token, string domain, string versionCode, string dataCommandCode, bool isDesigntime)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(dataCommandCode, "dataCommandCode");

			// GetService rejects an empty domain.
			IRuntimeConfigurationService runtimeConfigService = GetService(domain);

			return runtimeConfigService.GetRule(token, domain, versionCode, dataCommandCode, true, isDesigntime);
		}

		/// <summary>
		/// Retrieves all commands under AoR entry.
		/// </summary>
		/// <param name="token">The security token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="ruleObjectCode">The AoR object code.</param>
		/// <param name="eventCode">The event code that identifies the AoR entry.</param>
		/// <returns>
		/// The collection of DataCommands from the AoR entry
		/// </returns>
		/// <exception cref="System.ArgumentNullException">
		/// token
		/// or
		/// domain
		/// or
		/// ruleObjectCode
		/// or
		/// eventCode
		/// </exception>
		public DataCommand[] GetRuleObjectCommands(SecurityToken token, string domain, string ruleObjectCode, string eventCode)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(ruleObjectCode, "ruleObjectCode");
			ValidationHelper.ValidateNotNullString(eventCode, "eventCode");

			RuleObject ruleObject = GetRuleObject(token, domain, ruleObjectCode, eventCode);

			// Commands keep the order of ruleObject.Rules. A single rule of an unsupported type
			// makes the whole call throw.
			return ruleObject.Rules.Select(r => CreateDataCommand(r)).ToArray();
		}


		/// <summary>
		/// Purges the command cache.
		/// </summary>
		/// <param name="token">The security token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="command">The command.</param>
		public virtual void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
		{
		}

		/// <summary>
		/// Purges the domain cache.
		/// </summary>
		/// <param name="token">The security token.</param>
		/// <param name="domain">The domain.</param>
		public virtual void PurgeDomainCache(SecurityToken token, string domain)
		{
		}

		/// <summary>
		/// Retrieves an AoR entry based on tenant id, AoR object code and event code.
		/// </summary>
		/// <param name="token">The security token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="ruleObjectCode">The AoR object code.</param>
		/// <param name="eventCode">The event code that identifies the AoR entry.</param>
		/// <returns>The <see cref="RuleObject" /> matching the provided parameters.</returns>
		protected virtual RuleObject GetRuleObject(SecurityToken token, string domain, string ruleObjectCode, string eventCode)
		{
			IRuntimeConfigurationService runtimeConfigService = GetService(domain);

			var ruleObject = runtimeConfigService.GetRuleObject(token, domain, ruleObjectCode, eventCode);

			return ruleObject;
		}

		/// <summary>
		/// Creates the command from rule.
		/// </summary>
		/// <param name="rule">The rule.</param>
		/// <returns>The created data command</returns>
		/// <exception cref="ArgumentNullException">rule</exception>
		protected virtual DataCommand CreateDataCommand(Rule rule)
		{
			ValidationHelper.ValidateNotNullObject(rule, "rule");

			// Only spaces are removed. For example, "Get Customer List" becomes "GetCustomerList",
			// while the code is kept unchanged.
			string ruleName = rule.Name.Replace(" ", "");

			switch (rule.Type)
			{
				// All SQL rule types run the body as plain command text and get parameters with
				// database sizes.
				case RuleType.GenericSQLScalar:
					ScalarSqlDataCommand command1 = new ScalarSqlDataCommand
					{
						Code = rule.Code,
						Name = ruleName,
						CommandText = rule.Body,
						CommandType = System.Data.CommandType.Text,
						IsAsync = rule.IsAsync
					};

					command1.CaseSensitive = rule.IsCaseSensitive;
					AddSqlDataCommandParameters(command1, rule.Items);
					return command1;

				case RuleType.GenericSQLReader:
					ReaderSqlDataCommand command2 = new ReaderSqlDataCommand
					{
						Code = rule.Code,
						Name = ruleName,
						CommandText = rule.Body,
						CommandType = System.Data.CommandType.Text,
						IsAsync = rule.IsAsync,
						CaseSensitive = rule.IsCaseSensitive
					};

					AddSqlDataCommandParameters(command2, rule.Items);
					return command2;
				// Unlike the other SQL readers, this command adds paging parameters.
				case RuleType.GenericSQLPaginatedReader:
					PaginatedReaderSqlDataCommand command3 = new PaginatedReaderSqlDataCommand
					{
						Code = rule.Code,
						Name = ruleName,
						CommandText = rule.Body,
						CommandType = System.Data.CommandType.Text,
						AddPagingParams = true,
						IsAsync = rule.IsAsync,
						CaseSensitive = rule.IsCaseSensitive
					};

					AddSqlDataCommandParameters(command3, rule.Items);
					return command3;
				case RuleType.GenericSQLNonQuery:
					NonQuerySqlDataCommand command4 = new NonQuerySqlDataCommand
					{
						Code = rule.Code,
						Name = ruleName,
						CommandText = rule.Body,
						CommandType = System.Data.CommandType.Text,
						IsAsync = rule.IsAsync,
						CaseSensitive = rule.IsCaseSensitive
					};

					AddSqlDataCommandParameters(command4, rule.Items);
					return command4;
				// XML data rules get no parameters or placeholders.
				case RuleType.XmlData:
					XmlDataRuleCommand command5 = new XmlDataRuleCommand
					{
						Code = rule.Code,
						Body = rule.Body,
						Name = ruleName,
						AsString = true,
						IsAsync = rule.IsAsync
					};
					return command5;

				// C# rules get parameters without database sizes.
				case RuleType.Csharp:
					CSharpDataCommand command6 = new CSharpDataCommand
					{
						Code = rule.Code,
						CommandText = rule.Body,
						Name = ruleName,
						IsAsync = rule.IsAsync
					};
					AddCSharpCommandParameters(command6, rule.Items);
					return command6;

				case RuleType.Extension:
					ExtensionDataCommand command7 = new ExtensionDataCommand
					{
						Code = rule.Code,
						Name = ruleName,
						Extension = rule.ExtensionData,
						ClassName = rule.ExtensionActivator,
						MethodName = rule.ExtensionMethod,
						MethodArgs = rule.ExtensionMethodArgs,
						IsAsync = rule.IsAsync
					};
					// Extension commands, like C# ones, get parameters without database sizes.
					AddExtensionCommandParameters(command7, rule.Items);
					return command7;

				// Name and parameters come from the Spring.NET XML in the body. Only the code is
				// taken from the rule.
				case RuleType.SpringNET:
					return CreateSpringNETDataCommand(rule);

				case RuleType.Decision:
					DecisionDataCommand command9 = new DecisionDataCommand
					{
						Code = rule.Code,
						Name = ruleName,
						CommandText = rule.Body,
						IsAsync = rule.IsAsync
					};

					// Parameters must be added before the predicates, because each variant maps
					// its values to parameters looked up by name in this command's collection.
					AddSqlDataCommandParameters(command9, rule.Items);
					AddDecisionCommandPredicates(command9, rule);
					return command9;

				// Any rule type not listed above fails here.
				default:
					throw new InvalidOperationException("Rule type not supported");
			}
		}

		/// <summary>
		/// Adds the decision command predicates.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="rule">The rule.</param>
		/// <exception cref="ArgumentException">Wrong DataCommand while converting DecisionDataCommand</exception>
		protected virtual void AddDecisionCommandPredicates(DataCommand command, Rule rule)
		{
			DecisionDataCommand decisionDataCommand = command as DecisionDataCommand;
			if (decisionDataCommand == null)
			{
				throw new ArgumentException("Wrong DataCommand while converting DecisionDataCommand");
			}

			// A rule that is not a DecisionRule, or that has no conditions, yields a decision
			// command with no variants.
			DecisionRule decisionRule = rule as DecisionRule;

			if (decisionRule != null && decisionRule.Conditions != null)
			{
				for (int i = 0; i < decisionRule.Conditions.Length; i++)
				{
					RuleCondition condition = decisionRule.Conditions[i];

					DecisionVariant variant = new DecisionVariant
					{
						Predicate = CreatePredicateFromCondition(condition),
						IsCatchAll = condition.CatchAll > 0,
						ParameterMap = new Dictionary<Parameter, Expression>()
					};

					if (condition.ParametersValues != null)
					{
						for (int j = 0; j < condition.ParametersValues.Length; j++)
						{
							// Values whose code matches no rule parameter are skipped. A later
							// value for the same parameter replaces an earlier one in the map.
							RuleConditionParameterValue parameter = condition.ParametersValues[j];
							var param = rule.GetParameter(parameter.Code);
							if (param != null)
							{
								var dcParameter = decisionDataCommand.ParameterCollection.GetParameterByName(param.Name);
								variant.ParameterMap[dcParameter] = CreateExpression(condition, parameter);
							}
						}
					}

					// Variants are added in the order of the conditions.
					decisionDataCommand.AddDecisionVariant(variant);
				}
			}
		}

		/// <summary>
		/// Creates the predicate from condition.
		/// </summary>
		/// <param name="condition">The condition.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">condition</exception>
		/// <exception cref="System.InvalidOperationException"></exception>
		protected Predicate CreatePredicateFromCondition(RuleCondition condition)
		{
			ValidationHelper.ValidateNotNullObject(condition, "condition");

			// Checked before the expression type, so a catch-all condition needs no predicate
			// text.
			if (condition.CatchAll == 1)
			{
				return new CatchAllPredicate();
			}

			if (condition.ExpressionType == ConditionExpressionType.Sql)
			{
				return new SqlScalarPredicate { CommandText = condition.Predicate };
			}

			if (condition.ExpressionType == ConditionExpressionType.NonQuerySql)
			{
				return new SqlNonQueryPredicate { CommandText = condition.Predicate };
			}

			if (condition.ExpressionType == ConditionExpressionType.Object)
			{
				return new ObjectPredicate { CommandText = condition.Predicate };
			}

			if (condition.ExpressionType == ConditionExpressionType.Table)
			{
				// Table conditions read a reference table, and the sort mode is mapped through
				// Convert.
				return new ReferenceTablePredicate()
				{
					ObjectCode = condition.TableName,
					ConditionAttributeCode = condition.Rule,
					ConditionAttributeTypeCode = condition.RuleTypeValue,
					ConditionRuleType = condition.RuleType,
					Sort = condition.Sort,
					SortOrder = Convert(condition.SortOrder)
				};
			}

			throw new InvalidOperationException(string.Format(
					"Condition type '{0}' is not supported",
					condition.ExpressionType));
		}

		/// <summary>
		/// Converts the specified mode.
		/// </summary>
		/// <param name="mode">The mode.</param>
		/// <returns></returns>
		protected OrderByDirection Convert(TELRARA.Config.Common.Domain.Query.SortMode mode)
		{
			// Any mode other than Ascending, including an unset one, sorts descending.
			if(mode == TELRARA.Config.Common.Domain.Query.SortMode.Ascending)
			{
				return OrderByDirection.Asc;
			}

			return OrderByDirection.Desc;
		}

		/// <summary>
		/// Creates the expression from condition parameter.
		/// </summary>
		/// <param name="condition">The condition.</param>
		/// <param name="parameter">The parameter.</param>
		/// <returns></returns>
		/// <exception cref="ArgumentNullException">
		/// condition
		/// or
		/// parameter
		/// </exception>
		/// <exception cref="System.InvalidOperationException"></exception>
		protected Expression CreateExpression(RuleCondition condition, RuleConditionParameterValue parameter)
		{
			ValidationHelper.ValidateNotNullObject(condition, "condition");
			ValidationHelper.ValidateNotNullObject(parameter, "parameter");

			// For table conditions the parameter's own expression type is ignored.
			if (condition.ExpressionType == ConditionExpressionType.Table)
			{
				return new DecisionActionExpression
				{
					AttributeCode = parameter.Value,
					AttributeCodeType = parameter.ExpressionValue,
					Type = parameter.Type
				};
			}

			if (parameter.ExpressionType == ConditionParameterExpressionType.Constant)
			{
				// Constants pass through ExtractValue, so only the text before the separator is
				// kept.
				return new ConstantExpression { Value = ExtractValue(parameter.Value) };
			}

			if (parameter.ExpressionType == ConditionParameterExpressionType.Sql)
			{
				return new SqlScalarExpression { CommandText = parameter.Value };
			}

			if (parameter.ExpressionType == ConditionParameterExpressionType.NonQuerySql)
			{
				return new SqlNonQueryExpression { CommandText = parameter.Value };
			}

			throw new InvalidOperationException(string.Format(
					"Expression type '{0}' is not supported",
					parameter.ExpressionType));
		}

		/// <summary>
		/// Creates the spring repository data command.
		/// </summary>
		/// <param name="rule">The rule.</param>
		/// <returns></returns>
		protected virtual DataCommand CreateSpringNETDataCommand(Rule rule)
		{
			lock (_lock)
			{
				// The rule body holds the Spring.NET XML object definitions.
				Spring.Core.IO.StringResource resource = new Spring.Core.IO.StringResource(rule.Body);
				Spring.Objects.Factory.Xml.XmlObjectFactory objFactory = new Spring.Objects.Factory.Xml.XmlObjectFactory(resource);

				// The XML must yield an object named "dataSource" of type DataSource. Any other
				// result raises InvalidDataSourceException.
				var dataSource = objFactory.GetObject("dataSource") as QUAVABEX.Common.Domain.Model.DataSource;
				if (dataSource == null)
				{
					throw new InvalidDataSourceException();
				}

				// Only the first command of the adapter named DefaultAdapter is used. Its code is
				// replaced with the rule's code, so callers see the rule code whatever the XML
				// declares.
				DataCommand command = dataSource.GetAdapter("DefaultAdapter").Commands.ElementAt(0);
				if (command != null)
				{
					command.Code = rule.Code;
				}

				return command;
			}
		}

		/// <summary>
		/// Adds the data command parameters.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="ruleParameters">The rule parameters.</param>
		/// <param name="isSql">if set to <c>true</c> the parameters are for Sql commands.</param>
		protected virtual void AddDataCommandParameters(
			BaseDataCommand command,
			IEnumerable<RuleParameter> ruleParameters,
			bool isSql)
		{
			ValidationHelper.ValidateNotNullObject(command, "command");

			// Only In and InOut parameters are bound, as Input and InputOutput respectively.
			// Behaviours other than these and Placeholder are dropped. A length of zero or less
			// counts as unset, and non-SQL commands get no size.
			command.AddParameters(
					ruleParameters.Where(item =>
							item.Behavior == RuleParameterBehavior.In ||
							item.Behavior == RuleParameterBehavior.InOut)
					.Select(item =>
							new Parameter(
									item.Name,
									item.BaseType,
									isSql
									? GetSqlDbSizeByBaseType(item.BaseType, item.Behavior,
											(item.Length > 0 ? (int?)item.Length : null))
									: null,
									item.Behavior == RuleParameterBehavior.In
									? System.Data.ParameterDirection.Input
									: System.Data.ParameterDirection.InputOutput,
									this.ExtractValue(item.ParameterValue))
							{
								// A parameter that is not required accepts null.
								IsNullable = !item.IsRequired,
								DefaultValue = item.DefaultValue
							}));

			// Placeholders carry only a name, with no type, size or value.
			command.AddPlaceholders(
					ruleParameters.Where(item =>
							item.Behavior == RuleParameterBehavior.Placeholder)
					.Select(item =>
							new Placeholder
							{
								Name = item.Name
							})
				);
		}

		/// <summary>
		/// Adds the data command SQL parameters.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="ruleParameters">The rule parameters.</param>
		protected virtual void AddSqlDataCommandParameters(
			BaseDataCommand command,
			IEnumerable<RuleParameter> ruleParameters)
		{
			AddDataCommandParameters(command, ruleParameters, true);
		}

		/// <summary>
		/// Adds the C sharp command parameters.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="ruleParameters">The rule parameters.</param>
		protected virtual void AddCSharpCommandParameters(BaseDataCommand command,
			IEnumerable<RuleParameter> ruleParameters)
		{
			AddDataCommandParameters(command, ruleParameters, false);
		}

		/// <summary>
		/// Adds the extension command parameters.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="ruleParameters">The rule parameters.</param>
		protected virtual void AddExtensionCommandParameters(BaseDataCommand command,
			IEnumerable<RuleParameter> ruleParameters)
		{
			AddDataCommandParameters(command, ruleParameters, false);
		}

		/// <summary>
		/// Gets the SQL db size by base type.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="behavior">The behavior.</param>
		/// <param name="size">The size.</param>
		/// <returns></returns>
		protected virtual int? GetSqlDbSizeByBaseType(ParameterType type, RuleParameterBehavior behavior, int? size)
		{
			// An InOut parameter whose type must have a size gets 250 when none is set, and keeps
			// its size otherwise (40 stays 40). In parameters keep whatever size was given,
			// including none.
			if (type.MustHaveSize && behavior == RuleParameterBehavior.InOut)
			{
				// There are situations when a field should be returned but the length
				// is not set. Therefore we set it to an aproximetly safe value.
				return size.GetValueOrDefault(250);
			}

			return size;
		}

		/// <summary>
		/// Extracts the value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>string</returns>
		protected virtual string ExtractValue(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				// Splits at most once on the fixed separator and keeps the first part. For
				// example, "abc" followed by the separator and "def" yields "abc". A value without
				// the separator, or a null or empty one, is returned unchanged.
				string[] result = value.Split(new string[] { "AEF1C4793F7646068EAC0B4F496D1BF9" }, 2, StringSplitOptions.None);

				if (result.Length == 2)
				{
					return result[0];
				}
			}

			return value;
		}

		/// <summary>
		/// Gets the specific service.
		/// </summary>
		/// <param name="domain">The domain code for which to retrieve the configuration service.</param>
		/// <returns></returns>
		public IRuntimeConfigurationService GetService(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			// The configuration adapter and service provider are resolved from the Spring context
			// on every call, so each domain gets a service built from its own installation
			// configuration.
			IConfigurationAdapter configAdapter = this.GetConfigurationAdapterByDomain(domain);
			IRuntimeConfigurationServiceProvider serviceProvider =
						SpringApplicationContext.Resolve<IRuntimeConfigurationServiceProvider>("runtimeConfigurationService");
			return serviceProvider.Create(configAdapter);
		}

		protected virtual IConfigurationAdapter GetConfigurationAdapterByDomain(string domain)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");

			ITenantRegistryConfigurationAdapterProvider configAdapterProvider =
						SpringApplicationContext.Resolve<ITenantRegistryConfigurationAdapterProvider>("tenantRegistryConfigurationAdapter");

			return configAdapterProvider.CreateInstallationByDomain(domain);
		}
	}
}
