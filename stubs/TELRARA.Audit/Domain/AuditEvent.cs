// Stand-in for the TELRARA Audit platform service, which this program calls and does not contain:
// the audit event model.
using System;
using System.Collections.Generic;
using System.Data;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.Audit.Common.Domain.Store
{
	public enum AuditEventType
	{
		ExecuteRule = 0
	}

	/// <summary>
	/// An audited event.
	/// </summary>
	public class AuditEvent
	{
		public string Code { get; set; }

		public AuditEventType Type { get; set; }

		public string Domain { get; set; }

		public string CreatedBy { get; set; }

		public DateTime CreatedDate { get; set; }

		public string UserHostAddress { get; set; }

		public string UserHostName { get; set; }

		public string ServerName { get; set; }

		public string ServiceName { get; set; }

		public string ErrorMessage { get; set; }

		public AuditEventItemCollection Items { get; set; }

		/// <summary>
		/// Gives the event a new unique code, beginning with its creation time so that codes sort by time.
		/// </summary>
		public void UpdateCode()
		{
			Code = CreatedDate.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N");
		}
	}

	/// <summary>
	/// Further values of an event, by name.
	/// </summary>
	public class AuditEventItemCollection : Dictionary<string, string>
	{
	}

	/// <summary>
	/// The rule of a rule execution event.
	/// </summary>
	public class AuditRule
	{
		public string DataCommandType { get; set; }

		public string Name { get; set; }

		public string CommandText { get; set; }

		public AuditRuleParameterCollection Parameters { get; set; }

		public bool Success { get; set; }
	}

	public class AuditRuleParameterCollection : List<AuditRuleParameter>
	{
	}

	/// <summary>
	/// A parameter or placeholder of an executed rule.
	/// </summary>
	public class AuditRuleParameter
	{
		public bool IsPlaceholder { get; set; }

		public string Name { get; set; }

		public string Alias { get; set; }

		public ParameterType Type { get; set; }

		public object Value { get; set; }

		public object DefaultValue { get; set; }

		public ParameterDirection Direction { get; set; }

		public bool IsNullable { get; set; }

		public bool IsRequired { get; set; }

		public string LikeMask { get; set; }

		public int? Size { get; set; }

		public string SourceColumn { get; set; }

		public DataRowVersion SourceVersion { get; set; }
	}
}
