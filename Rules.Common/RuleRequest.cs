using System;
using System.Collections.Generic;

namespace TELRARA.QUAVABEX.Rules.Common
{
	/// <summary>
	/// Request handed to a compiled rule: the values of its parameters by name.
	/// It crosses into the rule's application domain, so it is serializable.
	/// </summary>
	[Serializable]
	public class RuleRequest
	{
		/// <summary>
		/// Every value in this dictionary is serialized with the request, so each must be
		/// serializable.
		/// </summary>
		private Dictionary<string, object> parametersField;

		/// <summary>
		/// Gets the values of the rule's parameters by name.
		/// </summary>
		public Dictionary<string, object> Parameters { get { return parametersField; } }

		/// <summary>
		/// The dictionary is kept as given, not copied, so later changes by the caller show through
		/// Parameters.
		/// </summary>
		public RuleRequest(Dictionary<string, object> parameters)
		{
			parametersField = parameters;
		}
	}
}
