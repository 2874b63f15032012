// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain.
//
// Rules are read from plain files, one rule per file, in a rules directory per domain:
//   <rules directory>/<rule code>.xml                     a Rule serialized with XmlSerializer
//   <rules directory>/<version code>/<rule code>.xml      the same rule of a version (design time), when present
//   <rules directory>/Objects/<object code>.<event code>.xml   a RuleObject: the codes of its rules, in order
// The rules directory is the provider's constructor argument or, without it, the "Rules" folder
// (Consts.RESRULES_DIR_NAME) of the domain's TENANT_CONFIGURATION_DIR setting. Either may hold "{0}",
// replaced by the domain code; a relative one is taken from the application base directory.
//
// A rule file, for example:
//   <Rule>
//     <Code>GetUser</Code>
//     <Name>Get user</Name>
//     <Type>GenericSQLReader</Type>
//     <Body>SELECT * FROM users WHERE id = :id</Body>
//     <Items>
//       <Parameter>
//         <Code>id</Code>
//         <Name>id</Name>
//         <BaseType><SystemType>btype_integer</SystemType></BaseType>
//         <Behavior>In</Behavior>
//         <IsRequired>true</IsRequired>
//       </Parameter>
//     </Items>
//   </Rule>
// A decision rule is written <Rule xsi:type="DecisionRule" xmlns:xsi="http://www.w3.org/2001/XMLSchema-instance">
// with a <Conditions><RuleCondition>...</RuleCondition></Conditions> element.
// A rule object file: <RuleObject><Rule>GetUser</Rule><Rule>SaveUser</Rule></RuleObject>
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Configuration;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Util;

namespace TELRARA.Config.Common.Services
{
	/// <summary>
	/// Reads the rules of a domain from its rules directory.
	/// </summary>
	public class RuntimeConfigurationService : IRuntimeConfigurationService
	{
		private static readonly XmlSerializer ruleSerializer = new XmlSerializer(typeof(Rule));
		private static readonly XmlSerializer ruleObjectSerializer = new XmlSerializer(typeof(RuleObject));

		/// <summary>
		/// Rules directory; may hold "{0}" for the domain code.
		/// </summary>
		protected string RulesDirectory { get; set; }

		public RuntimeConfigurationService(string rulesDirectory)
		{
			ValidationHelper.ValidateNotNullString(rulesDirectory, "rulesDirectory");

			RulesDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, rulesDirectory);
		}

		public Rule GetRule(SecurityToken token, string domain, string versionCode, string ruleCode, bool throwIfNotFound, bool isDesigntime)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(ruleCode, "ruleCode");

			string directory = GetDirectory(domain);
			string path = Path.Combine(directory, ruleCode + ".xml");
			if (!string.IsNullOrEmpty(versionCode))
			{
				string versionPath = Path.Combine(Path.Combine(directory, versionCode), ruleCode + ".xml");
				if (File.Exists(versionPath))
				{
					path = versionPath;
				}
			}

			if (!File.Exists(path))
			{
				if (throwIfNotFound)
				{
					throw new KeyNotFoundException(string.Format("Rule '{0}' of domain '{1}' not found ({2})", ruleCode, domain, path));
				}

				return null;
			}

			return (Rule)Read(ruleSerializer, path);
		}

		public RuleObject GetRuleObject(SecurityToken token, string domain, string ruleObjectCode, string eventCode)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(ruleObjectCode, "ruleObjectCode");
			ValidationHelper.ValidateNotNullString(eventCode, "eventCode");

			string path = Path.Combine(Path.Combine(GetDirectory(domain), "Objects"), ruleObjectCode + "." + eventCode + ".xml");
			if (!File.Exists(path))
			{
				throw new KeyNotFoundException(string.Format("Rule object '{0}' event '{1}' of domain '{2}' not found ({3})", ruleObjectCode, eventCode, domain, path));
			}

			RuleObject ruleObject = (RuleObject)Read(ruleObjectSerializer, path);
			foreach (string code in ruleObject.RuleCodes)
			{
				ruleObject.Rules.Add(GetRule(token, domain, null, code.Trim(), true, false));
			}

			return ruleObject;
		}

		protected virtual string GetDirectory(string domain)
		{
			return RulesDirectory.Replace("{0}", domain);
		}

		private static object Read(XmlSerializer serializer, string path)
		{
			using (FileStream stream = File.OpenRead(path))
			{
				return serializer.Deserialize(stream);
			}
		}
	}

	/// <summary>
	/// Creates the runtime configuration service of a domain.
	/// </summary>
	public class RuntimeConfigurationServiceProvider : IRuntimeConfigurationServiceProvider
	{
		/// <summary>
		/// Rules directory given to the provider, or null to take it from the domain's configuration.
		/// </summary>
		protected string RulesDirectory { get; set; }

		public RuntimeConfigurationServiceProvider()
		{
		}

		public RuntimeConfigurationServiceProvider(string rulesDirectory)
		{
			RulesDirectory = rulesDirectory;
		}

		public IRuntimeConfigurationService Create(IConfigurationAdapter configuration)
		{
			string directory = RulesDirectory;
			if (string.IsNullOrEmpty(directory))
			{
				ValidationHelper.ValidateNotNullObject(configuration, "configuration");

				string tenantDirectory = ConvertHelper.SafeObjectToString(configuration.GetConfiguration(Consts.TENANT_CONFIGURATION_DIR));
				if (string.IsNullOrEmpty(tenantDirectory))
				{
					throw new ConfigurationNotFoundException(Consts.TENANT_CONFIGURATION_DIR);
				}

				directory = Path.Combine(tenantDirectory, Consts.RESRULES_DIR_NAME);
			}

			return new RuntimeConfigurationService(directory);
		}
	}
}
