/*
 * Compiles a C# rule command into an assembly on first use and runs it in a separate application
 * domain. ExecuteRule gets the rule through EnsureRule, which checks the compiled store adapter
 * and otherwise compiles with CompileRule and stores the result. GenerateSource wraps the command
 * text in a generated class whose Execute method the isolated call invokes. Parameter values reach
 * the rule inside a RuleRequest, and the RuleResponse comes back wrapped in a ResponseResult
 * carrying the command code.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Rules.Common;
using System.Collections;
using TELRARA.Framework.Reflection;
using TELRARA.Framework.Security;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.Framework.Service.Parameters;
using TELRARA.QUAVABEX.Exceptions;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
	[Serializable]
	internal class CSharpAdapter : BaseCSharpAdapter
	{
		public CSharpAdapter(CSharpRuleConfiguration configuration, ICompiledStoreAdapter compiledStoreAdapter)
			: base(configuration, compiledStoreAdapter)
		{ }

		protected virtual CompiledRuleWrapper EnsureRule(CSharpDataCommand csharpCommand)
		{
			CompiledRuleWrapper result;
			// Lookup and insert happen under the same static lock, so concurrent first calls for a
			// rule compile it once instead of each storing a separate copy.
			lock (_lockCompilation)
			{
				result = CompiledStoreAdapter.GetCompiledRule(csharpCommand);
				if (result == null)
				{
					result = CompileRule(csharpCommand);
					CompiledStoreAdapter.PutCompiledRule(csharpCommand, result);
				}
			}

			return result;
		}

		public override bool CanHandle(DataCommand command)
		{
			ValidationHelper.ValidateNotNullObject(command, "command");
			return command is CSharpDataCommand;
		}

		protected virtual CompiledRuleWrapper CompileRule(CSharpDataCommand command)
		{
			ValidationHelper.ValidateNotNullObject(command, "command");
			var csharpCommand = command;
			string outputFile = GenerateTempOutputAssemblyPath();
			string sourceFile = GenerateTempSourceFilePath();
			string commonLibsPath = GenerateCommonLibsPath();

			try
			{
				string className = GetRuleClassName(command);
				// The command's reference libs become extra using directives in GenerateSource,
				// while assembly references come only from the common libraries directory.
				var referenceLibs = command.GetReferenceLibs();
				var referenceFromCommonLibsDir = CompileHelper.GetReferencesFromDir(commonLibsPath);
				CompileHelper.CompileAssembly(outputFile, referenceFromCommonLibsDir, GenerateSource(RULE_NAMESPACE, className, csharpCommand.CommandText, referenceLibs));
				return new CompiledRuleWrapper(outputFile);
			}
			finally
			{
				// Because IsDebugMode is always true, the source file path is never deleted here;
				// the output assembly file is removed whether compilation succeeded or not.
				if (!IsDebugMode && File.Exists(sourceFile))
				{
					File.Delete(sourceFile);
				}

				if (File.Exists(outputFile))
				{
					File.Delete(outputFile);
				}
			}
		}

		protected override BaseResult ExecuteRule(SecurityToken token, string domain, DataCommand dataCommand, ParameterCollection parameters, Action<string, object> handler)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(dataCommand, "dataCommand");
			var csharpCommand = dataCommand as CSharpDataCommand;
			ValidationHelper.ValidateNotNullObject(csharpCommand, "cSharpDataCommand");
			var compiledRule = EnsureRule(csharpCommand);
			var paramValues = GetCommandParameters(token, domain, parameters, csharpCommand.ParameterCollection);
			string appDomainName = "RuleAppDomain_" + csharpCommand.Name;
			string appDomainBaseDir = GenerateCommonLibsPath();
			string referencesDir = GenerateCommonLibsPath();
			// Combines the fixed rule namespace, the same normalized class name used at compile
			// time and the compiled assembly's name, so it has to match what GenerateSource
			// emitted.
			string ruleType = CompileHelper.GetFullTypeName(RULE_NAMESPACE, GetRuleClassName(csharpCommand), compiledRule.AssemblyName.Name);
			var references = CompileHelper.GetReferencesFromDir(referencesDir);
			var request = new RuleRequest(paramValues);

			// Invokes the generated Execute method with a null RuleContext and the request; the
			// cast throws if the call returns anything but a RuleResponse.
			var response = (RuleResponse)IsolatedAssemblyHelper.Execute(appDomainName, appDomainBaseDir, null, new[] { compiledRule.Assembly }, references, ruleType, "Execute", new object[] { null, request });
			return new ResponseResult(csharpCommand.Code, response);
		}

		/// <summary>
		/// For namespace Braverex.Rules.CSharp and class X, emits the default and extra usings
		/// without duplicates, then the namespace, then a class X deriving from MarshalByRefObject
		/// so it can be called across the application domain boundary. Its Execute method runs body
		/// inside a try that logs and rethrows any exception, then returns response.
		/// </summary>
		protected virtual string GenerateSource(string ns, string className, string body, IEnumerable<string> additionalUsings)
		{
			var sb = new StringBuilder();
			var usings = CompileHelper.GetUsingDefault().ToList();
			if (additionalUsings != null)
			{
				usings.AddRange(additionalUsings.Where(x => !usings.Contains(x)).ToList());
			}
			usings.ForEach(x => sb.AppendFormat("using {0};\n", x));
			sb.AppendFormat("namespace {0} {{\n", ns);
			sb.AppendFormat("  public class {0} : System.MarshalByRefObject, IRule {{\n", className);
			// AppendFormat with no arguments still turns the doubled braces into single ones.
			sb.AppendFormat("    public RuleResponse Execute(RuleContext context, RuleRequest request) {{\n");
			sb.AppendFormat("      var response = new RuleResponse();\n");
			sb.Append(
				@"      Common.Logging.ILog logger = Common.Logging.LogManager.GetLogger(this.GetType());
                                    try
                                    {");
			sb.AppendLine(body);
			sb.Append(@"      }
                                    catch (Exception __catchedException)
                                    {
                                        logger.Error(__catchedException.ToString());
                                        throw;
                                    }");
			sb.AppendFormat("      return response;\n");
			sb.AppendLine("    }");
			sb.AppendLine("  }");
			sb.AppendLine("}");
			return sb.ToString();
		}

		public override void PurgeCommandCache(DataCommand command)
		{
			if (!(command is CSharpDataCommand))
			{
				throw new ArgumentException("Command is not CSharp data command");
			}

			var csharpCommand = command as CSharpDataCommand;
			lock (_lockCachePurge)
			{
				CompiledStoreAdapter.PurgeCompiledCommandCache(csharpCommand);
			}
		}
	}
}
