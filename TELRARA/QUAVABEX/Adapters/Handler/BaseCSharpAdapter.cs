/*
 * Provides the shared execution pipeline for adapters that run rule commands written as C# source.
 * Execute checks its inputs, asks the subclass through CanHandle whether the command fits, and
 * then hands off to the subclass's ExecuteRule. Subclasses call GetCommandParameters to merge
 * caller-supplied parameters with the command's declared parameters into one name-to-value
 * dictionary. They use the path helpers to place compiled output under the configured temporary
 * and common-library directories. Configuration and the compiled store adapter are set once in the
 * constructor and shared by all of these helpers, while Validate and Resolve give fixed answers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Service.Parameters;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.Framework.Util;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Reflection;
using TELRARA.QUAVABEX.Rules.Common;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
	[Serializable]
	internal abstract class BaseCSharpAdapter : ICommandAdapter
	{
		protected const string RULE_NAMESPACE = "Braverex.Rules.CSharp";
		
		/// <summary>
		/// Static, so every instance of every subclass serializes compilation on this one object;
		/// the purge lock is a separate object, so a purge does not wait for a compile in progress.
		/// </summary>
		protected static readonly object _lockCompilation = "CSharpAdapterLockCompilation";
		protected static readonly object _lockCachePurge = "CSharpAdapterLockCachePurge";

		private CSharpRuleConfiguration configurationField;
		private ICompiledStoreAdapter compiledStoreAdapterField;

		internal CSharpRuleConfiguration Configuration
		{
			get => configurationField;
			set => configurationField = value;
		}

		internal ICompiledStoreAdapter CompiledStoreAdapter
		{
			get => compiledStoreAdapterField;
			set => compiledStoreAdapterField = value;
		}

		/// <summary>
		/// Always true; CSharpAdapter.CompileRule reads it to decide whether to delete the
		/// temporary source file.
		/// </summary>
		internal bool IsDebugMode
		{
			get
			{
				return true;
			}
		}

		protected BaseCSharpAdapter(CSharpRuleConfiguration configuration, ICompiledStoreAdapter compiledStoreAdapter)
		{
			ValidationHelper.ValidateNotNullObject(configuration, "configuration");
			ValidationHelper.ValidateNotNullObject(compiledStoreAdapter, "compiledStoreAdapter");
			Configuration = configuration;
			CompiledStoreAdapter = compiledStoreAdapter;
		}

		public abstract bool CanHandle(DataCommand command);

		public BaseResult Execute(TELRARA.QUAVABEX.Common.Adapters.Domain.ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(command, "command");
			ValidationHelper.ValidateNotNullObject(parameters, "parameters");
			ValidationHelper.ValidateNotNullObject(context, "context");
			if (!CanHandle(command))
			{
				throw new InvalidDataCommandException(command);
			}

			// The explicit cast throws InvalidCastException if context.Handler holds something
			// other than an Action<string, object>; a null handler passes through as null.
			return ExecuteRule(token, domain, command, parameters, (Action<string, object>)context.Handler);
		}

		protected abstract BaseResult ExecuteRule(SecurityToken token, string domain, DataCommand command, ParameterCollection parameters, Action<string, object> handler);

		/// <summary>
		/// Forwards to the single-argument overload, which does nothing here and is overridden by
		/// CSharpAdapter; token and domain are not used.
		/// </summary>
		public virtual void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
		{
			PurgeCommandCache(command);
		}

		/// <summary>
		/// Clears the store adapter's whole compiled-command cache; the domain argument does not
		/// narrow it.
		/// </summary>
		public virtual void PurgeDomainCache(SecurityToken token, string domain)
		{
			CompiledStoreAdapter.PurgeCompiledCommandsCache();
		}

		public virtual void Disconnect()
		{
		}

		/// <summary>
		/// Works in two passes. First, each declared optional input parameter that the caller left
		/// absent, null or empty gets its own Value, or its DefaultValue when Value is null,
		/// converted to the declared type. Second, each supplied parameter that matches a declared
		/// non-output parameter and was not set by the first pass is converted if its value is not
		/// null, keeping the raw value if conversion throws. Supplied parameters with no declared
		/// match are dropped.
		/// </summary>
		protected virtual Dictionary<string, object> GetCommandParameters(SecurityToken token, string domain, ParameterCollection parameters, ParameterCollection commandParameters)
		{
			var paramValues = new Dictionary<string, object>();
			commandParameters.Where(item => item.Direction != ParameterDirection.Output && item.Direction != ParameterDirection.ReturnValue
						&& !item.IsRequired && EmptyParameter(parameters.FirstOrDefault(item2 => item2.Name == item.Name))).ToList()
						.ForEach(item => paramValues[item.Name] = GetObjectValue(item.Type, item.Value ?? item.DefaultValue));
			// Example: a required parameter supplied as an empty string skips the first pass and
			// is converted here, while an optional one supplied empty already holds its default
			// and is skipped.
			parameters.Where(param => ValidParameter(commandParameters.FirstOrDefault(item => item.Name == param.Name)) && paramValues.Keys.Count(key => key == param.Name) == 0).ToList()
				.ForEach(param =>
				{
					if (param.Value != null)
					{
						try
						{
							paramValues[param.Name] = GetObjectValue(commandParameters.Single(item => item.Name == param.Name).Type, param.Value);
						}
						catch (Exception)
						{
							paramValues[param.Name] = param.Value;
						}

					}
				});
			AddSystemPlaceholders(token, domain, paramValues);
			return paramValues;
		}

		protected virtual void AddSystemPlaceholders(SecurityToken token, string domain, Dictionary<string, object> paramValues)
		{
			ParameterHelper.AddSystemPlaceholders(token, domain, paramValues);
		}

		protected virtual bool ValidParameter(Parameter parameter)
		{
			return parameter is object && parameter.Direction != ParameterDirection.Output && !(parameter.Direction == ParameterDirection.ReturnValue);
		}

		protected virtual bool EmptyParameter(Parameter parameter)
		{
			return !(parameter is object && parameter.Value is object) || parameter.Value == string.Empty;
		}

		/// <summary>
		/// Returns null only on FormatException; other conversion errors propagate, which in the
		/// first pass of GetCommandParameters ends the whole call.
		/// </summary>
		protected virtual object GetObjectValue(ParameterType type, object value)
		{
			try
			{
				return Convert.ChangeType(value, type.ToClrType());
			}
			catch (FormatException)
			{
				return null;
			}
		}

		protected virtual string GenerateTempOutputAssemblyPath()
		{
			// A fresh GUID per call keeps concurrent compilations from writing to the same file.
			return Path.Combine(Configuration.TemporaryDir, Guid.NewGuid() + ".dll");
		}

		protected virtual string GenerateTempSourceFilePath()
		{
			return Path.Combine(Configuration.TemporaryDir, Guid.NewGuid() + ".cs");
		}

		protected virtual string GenerateCommonLibsPath()
		{
			return Configuration.CommonLibsDir;
		}

		protected virtual string GetRuleClassName(CSharpDataCommand command)
		{
			ValidationHelper.ValidateNotNullObject(command, "command");
			return Utils.NormalizeCommandName(command.CompiledName);
		}

		public virtual void PurgeCommandCache(DataCommand command)
		{
		}

		public virtual bool Validate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
		{
			validationInfo = new ValidationInfo();
			return true;
		}

		public virtual string Resolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
		{
			throw new InvalidOperationException("Resolve could not be applied to command of this type");
		}
	}
}
