using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a result.
	/// </summary>
	public class BaseResult
	{
		private const string CodeTag = "Code";
		private const string MessageTag = "Message";
		private const string TypeAttr = "Type";

		/// <summary>
		/// Gets or sets the code of the command.
		/// </summary>
		/// <value>The command code.</value>
		public string CommandCode { get; set; }

		/// <summary>
		/// Initializes a new BaseResult instance with a given command code.
		/// </summary>
		/// <param name="commandCode">The command code.</param>
		public BaseResult(string commandCode)
		{
			// CommandCode is later used as an XML element name in ToXml and AddCommandWrapper, so
			// it must be a valid XML name or XElement construction throws.
			ValidationHelper.ValidateNotNullString(commandCode, "commandCode");

			CommandCode = commandCode;
		}

		/// <summary>
		/// Renders the result and adds it to the parent element.
		/// </summary>
		/// <param name="root">The XElement to which result should be rendered.</param>
		protected internal void Render(XElement root)
		{
			// This overload wraps by default. ToXml calls the two-argument form with false because
			// it has already created the CommandCode element.
			Render(root, true);
		}

		/// <summary>
		/// Renders the specified parent.
		/// </summary>
		/// <param name="root">The parent.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected virtual void Render(XElement root, bool wrap)
		{
		}

		/// <summary>
		/// Wraps the provided parrent element with existing command code.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="wrap">If set to <c>true</c>, wrap provided element with command, otherwise, use parent</param>
		/// <returns></returns>
		protected virtual XElement AddCommandWrapper(XElement parent, bool wrap)
		{
			// With wrap, a new CommandCode child is appended to parent and returned. Without wrap,
			// parent itself receives the content.
			XElement command = parent;
			if (wrap)
			{
				command = new XElement(CommandCode);
				parent.Add(command);
			}
			return command;
		}

		/// <summary>
		/// Renders the result.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">The object value.</param>
		/// <param name="name">The resulting element name.</param>
		protected void RenderResult(XElement element, object value, string name)
		{
			RenderResult(element, value, name, true);
		}

		/// <summary>
		/// Renders the result.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="value">The value.</param>
		/// <param name="name">The name.</param>
		/// <param name="wrap">If set to <c>true</c> [wrap].</param>
		protected virtual void RenderResult(XElement element, object value, string name, bool wrap)
		{
			// A null value still produces an empty element named name, so the element is always
			// present.
			if (value == null)
			{
				element.Add(new XElement(name));
			}
			else
			{
				// This check must come before the XObject test below, because XElement is itself
				// an XObject and would otherwise be rejected.
				if (value is XElement || value is IEnumerable<XElement>)
				{
					if (wrap)
					{
						XElement wrappedElement = new XElement(name);
						element.Add(wrappedElement);
						wrappedElement.Add(value);
					}
					else
					{
						element.Add(value);
					}
				}
				else
				{
					if (value is XObject)
					{
						// Other XObject kinds, such as attributes, text or comments, are not
						// accepted.
						throw new InvalidOperationException("Result cannot be XObject, except XElement");
					}
					else
					{
						// Each parameter becomes a child named after that parameter and is added
						// directly to element. Both name and wrap are ignored here.
						if (value is ParameterCollection)
						{
							foreach (Parameter item in (value as ParameterCollection))
							{
								element.Add(new XElement(item.Name, item.Value));
							}
						}
						else
						{
							// For scalar values with wrap, a child named name holds the value, so
							// value 5 and name "Total" give <Total>5</Total>. Without wrap,
							// SetValue replaces element's existing content with the value.
							if (wrap)
							{
								XElement wrappedElement = new XElement(name);
								element.Add(wrappedElement);
								wrappedElement.SetValue(value);
							}
							else
							{
								element.SetValue(value);
							}

						}
					}
				}
			}
		}

		/// <summary>
		/// Returns an <see cref="T:System.Xml.Linq.XDocument"/> that represents this xml command.
		/// </summary>
		/// <returns>
		/// An <see cref="T:System.Xml.Linq.XDocument"/> that represents the xml command.
		/// </returns>
		public virtual XDocument ToXml()
		{
			XDocument xml = new XDocument();
			XElement command = new XElement(CommandCode);
			xml.Add(command);

			Render(command, false);

			return xml;
		}

		/// <summary>
		/// Renders the json.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected internal virtual void RenderJson(StringBuilder sb)
		{
			RenderJson(sb, true);
		}

		/// <summary>
		/// Renders the json.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected virtual void RenderJson(StringBuilder sb, bool wrap)
		{
			// The whole result is rendered to XML first, and only the CommandCode root element is
			// serialized. The wrap flag is not consulted.
			XDocument doc = ToXml();
			string content = JsonHelper.SerializeToJson(doc.Element(CommandCode));

			sb.Append(content);
		}


		/// <summary>
		/// Returns a <see cref="T:System.String"/> that represents this json command.
		/// </summary>
		/// <returns>
		/// A <see cref="T:System.String"/> that represents the json command.
		/// </returns>
		public virtual string ToJson()
		{
			StringBuilder sb = new StringBuilder();
			RenderJson(sb, false);

			return sb.ToString();
		}

		/// <summary>
		/// Appends the quote.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendQuote(StringBuilder sb)
		{
			sb.Append("\"");
		}

		/// <summary>
		/// Appends the left curly bracket.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendLeftCurlyBracket(StringBuilder sb)
		{
			sb.Append("{");
		}

		/// <summary>
		/// Appends the right curly bracket.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendRightCurlyBracket(StringBuilder sb)
		{
			sb.Append("}");
		}

		/// <summary>
		/// Appends the left bracket.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendLeftBracket(StringBuilder sb)
		{
			sb.Append("[");
		}

		/// <summary>
		/// Appends the right bracket.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendRightBracket(StringBuilder sb)
		{
			sb.Append("]");
		}

		/// <summary>
		/// Appends the column.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendColumn(StringBuilder sb)
		{
			sb.Append(":");
		}

		/// <summary>
		/// Appends the comma.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void AppendComa(StringBuilder sb)
		{
			sb.Append(",");
		}

		/// <summary>
		/// Appends the full command name.
		/// </summary>
		/// <param name="sb">The result message.</param>
		protected virtual void AppendCommand(StringBuilder sb)
		{
			sb.Append(CommandCode);
		}
	}
}
