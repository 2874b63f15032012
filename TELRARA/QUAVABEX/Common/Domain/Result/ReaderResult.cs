using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a reader result.
	/// </summary>
	public class ReaderResult : BaseResult
	{
		/// <summary>
		/// Gets or sets the result table.
		/// </summary>
		/// <value>The result table.</value>
		public DataTable Primary { get; set; }

		/// <summary>
		/// Initializes a new ReaderResult instance with a given command code and result table.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="tbl">The result table.</param>
		public ReaderResult(string code, DataTable tbl)
			: base(code)
		{
			ValidationHelper.ValidateNotNullObject(tbl, "tbl");

			Primary = tbl;
		}

		/// <summary>
		/// Renders the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected override void Render(XElement parent, bool wrap)
		{
			XElement command = AddCommandWrapper(parent, wrap);

			RenderElements(command);
		}

		/// <summary>
		/// Renders the elements.
		/// </summary>
		/// <param name="root">The root.</param>
		protected virtual void RenderElements(XElement root)
		{
			// The table is copied into a fresh DataSet because a DataTable can belong to only one
			// DataSet. Adding Primary itself would fail if it already had one. Each row comes back
			// as one element under the dataset root.
			IEnumerable<XElement> items = XDocument.Parse(new DataSet() { Tables = { Primary.Copy() } }.GetXml()).Root.Elements();

			if (items.Count() > 0)
			{
				root.Add(items);
			}
			else
			{
				// With no rows, ITEMS holds SYS_EMPTY_ARRAY, so an empty result still renders an
				// element.
				root.Add(new XElement("ITEMS", "SYS_EMPTY_ARRAY"));
			}
		}

		/// <summary>
		/// Renders the json.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected override void RenderJson(StringBuilder sb, bool wrap)
		{
			// Writes an object whose single member holds the serialized table. The wrap flag has
			// no effect in this format.
			AppendLeftCurlyBracket(sb);
			AppendQuote(sb);
			AppendCommand(sb);
			AppendQuote(sb);
			AppendColumn(sb);

			// Overridden by PaginatedReaderResult to add TotalCount, so the closing bracket must
			// stay after this call.
			RenderTable(sb);

			AppendRightCurlyBracket(sb);
		}

		/// <summary>
		/// Renders the table.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected virtual void RenderTable(StringBuilder sb)
		{
			string dt = JsonHelper.SerializeToJson(Primary);

			sb.Append(dt);
		}
	}
}
