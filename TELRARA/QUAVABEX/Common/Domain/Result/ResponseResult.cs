using System;
using System.Xml.Linq;
using TELRARA.QUAVABEX.Rules.Common;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a resonse result for rules.
	/// </summary>
	public class ResponseResult : BaseResult
	{
		/// <summary>
		/// Gets or sets the response.
		/// </summary>
		/// <value>The response.</value>
		public RuleResponse Response { get; set; }

		/// <summary>
		/// Initializes a new ResponseResult instance with a given command code and response.
		/// </summary>
		/// <param name="commandCode">The command code.</param>
		/// <param name="response">The response.</param>
		public ResponseResult(string commandCode, RuleResponse response)
			: base(commandCode)
		{
			ValidationHelper.ValidateNotNullObject(response, "response");
			Response = response;
		}

		/// <summary>
		/// Renders the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected override void Render(XElement parent, bool wrap)
		{
			object obj;

			// Non-empty Xml takes precedence over Result. It is parsed only here, so malformed XML
			// throws XmlException while rendering, not at construction.
			if (!String.IsNullOrEmpty(Response.Xml))
			{
				obj = XDocument.Parse(Response.Xml).Root;

				RenderResult(parent, obj, CommandCode, wrap);
			}
			else	{
				// A null or empty Xml both lead here, and Result is rendered as it is.
				obj = Response.Result;
				RenderResult(parent, obj, CommandCode, wrap);
			}
		}
	}
}
