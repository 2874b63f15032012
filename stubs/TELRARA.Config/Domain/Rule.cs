// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain: the rule model. The classes are plain XmlSerializer classes; a rule file
// is a serialized Rule (see RuntimeConfigurationService).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.Config.Common.Domain.Rule
{
	/// <summary>
	/// A configured rule.
	/// </summary>
	[Serializable]
	[XmlInclude(typeof(DecisionRule))]
	public class Rule
	{
		private readonly List<RuleParameter> items = new List<RuleParameter>();

		public string Code { get; set; }

		public string LocalCode { get; set; }

		public string Name { get; set; }

		public RuleType Type { get; set; }

		public bool IsAsync { get; set; }

		public bool IsCaseSensitive { get; set; }

		/// <summary>
		/// SQL text, C# source, XML data or Spring.NET definition of the rule.
		/// </summary>
		public string Body { get; set; }

		/// <summary>
		/// Assembly of an extension rule.
		/// </summary>
		public byte[] ExtensionData { get; set; }

		public string ExtensionActivator { get; set; }

		public string ExtensionMethod { get; set; }

		public string ExtensionMethodArgs { get; set; }

		/// <summary>
		/// Parameters of the rule.
		/// </summary>
		[XmlArrayItem("Parameter")]
		public List<RuleParameter> Items
		{
			get { return items; }
		}

		public void AddParameter(RuleParameter parameter)
		{
			items.Add(parameter);
		}

		public RuleParameter GetParameter(string code)
		{
			return items.FirstOrDefault(p => string.Equals(p.Code, code, StringComparison.OrdinalIgnoreCase));
		}
	}

	/// <summary>
	/// A decision rule: conditions, each giving values to the rule's parameters.
	/// </summary>
	[Serializable]
	public class DecisionRule : Rule
	{
		public RuleCondition[] Conditions { get; set; }
	}

	/// <summary>
	/// A parameter of a rule.
	/// </summary>
	[Serializable]
	public class RuleParameter
	{
		public RuleParameter()
		{
			BaseType = new ParameterType();
		}

		public string Code { get; set; }

		public string Name { get; set; }

		public ParameterType BaseType { get; set; }

		public RuleParameterBehavior Behavior { get; set; }

		public int Length { get; set; }

		public bool IsRequired { get; set; }

		public object DefaultValue { get; set; }

		/// <summary>
		/// Value of the parameter, optionally followed by the rule event value separator and a description.
		/// </summary>
		public string ParameterValue { get; set; }
	}

	/// <summary>
	/// A condition of a decision rule.
	/// </summary>
	[Serializable]
	public class RuleCondition
	{
		/// <summary>
		/// 1 when the condition always holds.
		/// </summary>
		public int CatchAll { get; set; }

		public ConditionExpressionType ExpressionType { get; set; }

		/// <summary>
		/// SQL or object predicate.
		/// </summary>
		public string Predicate { get; set; }

		/// <summary>
		/// Reference table (object code) of a table condition.
		/// </summary>
		public string TableName { get; set; }

		/// <summary>
		/// Attribute of the reference table holding the condition.
		/// </summary>
		public string Rule { get; set; }

		/// <summary>
		/// Attribute of the reference table holding the kind of the condition.
		/// </summary>
		public string RuleTypeValue { get; set; }

		public ConditionRuleType RuleType { get; set; }

		/// <summary>
		/// Attribute of the reference table to sort by.
		/// </summary>
		public string Sort { get; set; }

		public Query.SortMode SortOrder { get; set; }

		public RuleConditionParameterValue[] ParametersValues { get; set; }
	}

	/// <summary>
	/// The value a decision condition gives to a parameter.
	/// </summary>
	[Serializable]
	public class RuleConditionParameterValue
	{
		public string Code { get; set; }

		public string Value { get; set; }

		public string ExpressionValue { get; set; }

		public ConditionParameterType Type { get; set; }

		public ConditionParameterExpressionType ExpressionType { get; set; }
	}

	/// <summary>
	/// The rules run for an event of an application object. Its file lists the codes of the rules.
	/// </summary>
	[Serializable]
	[XmlRoot("RuleObject")]
	public class RuleObject
	{
		private readonly List<string> ruleCodes = new List<string>();
		private readonly List<Rule> rules = new List<Rule>();

		[XmlElement("Rule")]
		public List<string> RuleCodes
		{
			get { return ruleCodes; }
		}

		[XmlIgnore]
		public List<Rule> Rules
		{
			get { return rules; }
		}
	}
}
