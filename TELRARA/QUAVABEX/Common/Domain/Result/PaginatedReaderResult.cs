using System;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a paginated reader result.
	/// </summary>
	public class PaginatedReaderResult : ReaderResult
	{
		/// <summary>
		/// Gets or sets the count of result rows.
		/// </summary>
		/// <value>The count.</value>
		public long Count { get; set; }

		/// <summary>
		/// Initializes a new PaginatedReaderResult instance with a given command code, result table and count of rows.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="tbl">The result table.</param>
		/// <param name="count">The count of rows.</param>
		public PaginatedReaderResult(string code, DataTable tbl, int count)
			: base(code, tbl)
		{
			Count = count;
		}

		/// <summary>
		/// Initializes a new PaginatedReaderResult instance with a result and count.
		/// </summary>
		/// <param name="result">The result object.</param>
		/// <param name="count">The count of rows.</param>
		public PaginatedReaderResult(ReaderResult result, long count)
			: base(result.CommandCode, result.Primary)
		{
			// Uses the table of the given result; result must not be null.
			Count = count;
		}

		/// <summary>
		/// Renders the elements.
		/// </summary>
		/// <param name="root">The root.</param>
		protected override void RenderElements(XElement root)
		{
			base.RenderElements(root);

			// TotalCount follows the row elements, so a page carries the overall row count.
			root.Add(new XElement("TotalCount", Count));
		}

		/// <summary>
		/// Renders the table.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		protected override void  RenderTable(StringBuilder sb)
		{
			string xml = JsonHelper.SerializeToJson(Primary);

			// Only output ending in "]}" gets the total. Any other shape is appended as it is,
			// without TotalCount.
			if (xml.EndsWith("]}"))
			{
				// Drops the final brace and appends the count. With Count 42, "...]}" becomes
				// "...],"TotalCount":42}".
				xml = String.Format("{0},\"TotalCount\":{1}{2}", xml.Substring(0, xml.Length - 1), Count, @"}");
			}

			sb.Append(xml);
		}
	}
}
