// Stand-in for the TELRARA Audit platform service, which this program calls and does not contain:
// the message of a rule execution.
using TELRARA.Audit.Common.Domain.Store;

namespace TELRARA.Audit.Common.Domain.Message
{
	/// <summary>
	/// Audit message of a rule execution.
	/// </summary>
	public class ExecuteRuleMessage
	{
		public string Code { get; set; }

		public string Domain { get; set; }

		/// <summary>
		/// The caller's security token, as a string.
		/// </summary>
		public string Token { get; set; }

		public AuditEvent Event { get; set; }

		public AuditRule Rule { get; set; }
	}
}
