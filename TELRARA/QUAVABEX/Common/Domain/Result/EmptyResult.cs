using System.Xml.Linq;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a command result with no result.
	/// </summary>
	public class EmptyResult : BaseResult
	{
		/// <summary>
		/// Initializes a new EmptyResult instance with a given command code.
		/// </summary>
		/// <param name="commandCode">The command code.</param>
		public EmptyResult(string commandCode)
			: base(commandCode)
		{
		}

		/// <summary>
		/// Renders the specified root.
		/// </summary>
		/// <param name="root">The root.</param>
		/// <param name="wrap">If set to <c>true</c>, command wrapper will be added</param>
		protected override void Render(XElement root, bool wrap)
		{
			// Renders only what AddCommandWrapper produces; this result has no value or rows of
			// its own.
			AddCommandWrapper(root, wrap);
		}
	}
}
