using System.Text;
using System.Xml.Linq;
using TELRARA.QUAVABEX.Rules.Common;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a composite result.
	/// </summary>
	public class CompositeResult : BaseResult
	{
		/// <summary>
		/// Created on first read of Items, so Items never returns null.
		/// </summary>
		private ResultCollection listField;

		/// <summary>
		/// Gets the list of results.
		/// </summary>
		/// <value>The list of result objects.</value>
		public ResultCollection Items
		{
			get
			{
				if (listField == null)
				{
					listField = new ResultCollection();
				}
				return listField;
			}
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public CompositeResult()
			: base("DATA")
		{
		}

		/// <summary>
		/// Initializes a new CompositeResult instance with a given command code.
		/// </summary>
		/// <param name="commandCode">The command code.</param>
		public CompositeResult(string commandCode)
			: base(commandCode)
		{
		}

		/// <summary>
		/// Adds the specified result.
		/// </summary>
		/// <param name="result">The result.</param>
		public void Add(BaseResult result)
		{
			// Null is rejected here so Render and RenderJson can call each item without checking.
			ValidationHelper.ValidateNotNullObject(result, "result");

			Items.Add(result);
		}

		/// <summary>
		/// Renders the specified parent.
		/// </summary>
		/// <param name="parent">The parent.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected override void Render(XElement parent, bool wrap)
		{
			// Items are rendered inside the command wrapper in the order they were added.
			XElement command = AddCommandWrapper(parent, wrap);

			foreach (BaseResult item in Items)
			{
				item.Render(command);
			}
		}

		/// <summary>
		/// Renders the json.
		/// </summary>
		/// <param name="sb">The string builder.</param>
		/// <param name="wrap">if set to <c>true</c> [wrap].</param>
		protected override void RenderJson(StringBuilder sb, bool wrap)
		{
			AppendLeftCurlyBracket(sb);
			AppendQuote(sb);
			AppendCommand(sb);
			AppendQuote(sb);
			AppendColumn(sb);

			// One item is written as the value itself. Zero or several items become an array, so
			// no items gives an empty array and readers must accept both shapes.
			if (Items.Count == 1)
			{
				Items[0].RenderJson(sb);
			}
			else
			{
				AppendLeftBracket(sb);
				// Commas go only between items.
				bool first = true;
				foreach (BaseResult item in Items)
				{
					if (!first)
					{
						AppendComa(sb);
					}
					first = false;
					item.RenderJson(sb);
				}
				AppendRightBracket(sb);
			}

			AppendRightCurlyBracket(sb);
		}
	}
}
