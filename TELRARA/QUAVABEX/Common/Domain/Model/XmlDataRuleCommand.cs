using System;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
	/// <summary>
	/// Represents a data command for rules
	/// </summary>
	[Serializable]
	public class XmlDataRuleCommand : DataCommand
	{
		private bool asStringField;
		private string bodyField;

		/// <summary>
		/// Gets or sets a flag indicating that body should be treated as a string.
		/// </summary>
		/// <value>"true" if a string; otherwise, "false".</value>
		public bool AsString   {
			// Defaults to false. This class does no checking of Body against this flag.
			get { return asStringField; }
			set { asStringField = value; }
		}

		/// <summary>
		/// Gets or sets the body of command.
		/// </summary>
		/// <value>The body.</value>
		public string Body	{
			get { return bodyField; }
			set { bodyField = value; }
		}
	}
}
