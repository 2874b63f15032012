using TELRARA.QUAVABEX.Common.Services;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a decision result, determining whether operation has been succeeded or not.
	/// </summary>
	public class DecisionResult : NonReaderResult
	{
		/// <summary>
		/// Gets or sets the flag indicating whether the operation wass succeeded.
		/// </summary>
		/// <value>"true" if it was succeeded; otherwise, "false".</value>
		public bool Success
		{
			get
			{
				// Value goes through Convert.ToBoolean. Null gives false, and a bool or number
				// converts directly. A string other than "True" or "False" in any case throws
				// FormatException.
				return System.Convert.ToBoolean(Value);
			}
			set
			{
				// Stores the boxed bool, so Value then holds a bool.
				Value = value;
			}
		}

		/// <summary>
		/// Initializes a new DecisionResult instance with a given command code and value.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		public DecisionResult(string code, object value)
			: base(code, value)
		{
		}

		/// <summary>
		/// Initializes a new DecisionResult instance with a given command code, value and parameters.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		/// <param name="parameters">The list of parameters.</param>
		public DecisionResult(string code, object value, ParameterCollection parameters)
			: base(code, value, parameters)
		{
		}
	}
}
