using System.Xml.Linq;
using TELRARA.QUAVABEX.Rules.Common;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents an xml result for rulles.
	/// </summary>
	public class XmlResult : BaseResult
	{
		/// <summary>
		/// Gets or sets the flag indicating that Body should be treated as a string.
		/// </summary>
		/// <value>The flag.</value>
		public bool AsString { get; set; }

		/// <summary>
		/// Gets or sets the body.
		/// </summary>
		/// <value>The body.</value>
		public string Body { get; set; }

		/// <summary>
		/// Initializes a new XmlResult instance with a given command code, flag and body.
		/// </summary>
		/// <param name="commandCode">The command code.</param>
		/// <param name="asString">The flag indicating that body should be treated as a string.</param>
		/// <param name="body">The body.</param>
		public XmlResult(string commandCode, bool asString, string body)
			: base(commandCode)
		{
			AsString = asString;
			Body = body;
		}

		/// <summary>
		/// Renders the specified root.
		/// </summary>
		/// <param name="root">The root.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected override void Render(XElement root, bool wrap)
		{
			// With AsString the body is passed on as text without any parsing.
			if (AsString)
			{
				RenderResult(root, Body, CommandCode, wrap);
			}
			else
			{
				// Body is parsed only while rendering. A null or malformed Body throws here rather
				// than in the constructor.
				RenderResult(root, XDocument.Parse(Body).Root, CommandCode, wrap);
			}
		}
	}
}
