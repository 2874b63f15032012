using System;

namespace TELRARA.QUAVABEX.Rules.Common
{
	/// <summary>
	/// Response of a compiled rule: an XML document or a result object.
	/// It crosses back from the rule's application domain, so it is serializable.
	/// </summary>
	[Serializable]
	public class RuleResponse
	{
		/// <summary>
		/// Gets or sets the XML of the response; when set it is rendered instead of <see cref="Result"/>.
		/// </summary>
		public string Xml { get; set; }

		/// <summary>
		/// Gets or sets the result object.
		/// </summary>
		public object Result { get; set; }
	}
}
