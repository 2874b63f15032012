using TELRARA.Framework.Service.Parameters;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a scalar result.
	/// </summary>
	public class ScalarResult : NonReaderResult
	{
		/// <summary>
		/// Initializes a new ScalarResult instance with a given command code and value.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		public ScalarResult(string code, object value)
			: base(code, value)
		{
		}

		/// <summary>
		/// Initializes a new ScalarResult instance with a given command code, value and parameters.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		/// <param name="parameters">The list of parameters.</param>
		public ScalarResult(string code, object value, ParameterCollection parameters)
			: base(code, value, parameters)
		{
		}
	}
}
