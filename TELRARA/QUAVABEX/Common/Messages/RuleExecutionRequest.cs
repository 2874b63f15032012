using System;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.QUAVABEX.Common.Messages
{
	/// <summary>
	/// Message sent through the messaging service to execute a rule asynchronously.
	/// </summary>
	[Serializable]
	public class RuleExecutionRequest
	{
		/// <summary>
		/// Holds the token in its string form, since the request is XML-serialized.
		/// </summary>
		public string Token { get; set; }

		public string Domain { get; set; }

		public string CommandName { get; set; }

		public ParameterCollection Parameters { get; set; }

		/// <summary>
		/// Left null when DoExecute queues an async command.
		/// </summary>
		public string AsyncCallback { get; set; }

		public string DataParamName { get; set; }

		public string StatusParamName { get; set; }

		public CallbackType CallbackDataType { get; set; }

		public HTTPMethod HttpMethod { get; set; }
	}
}
