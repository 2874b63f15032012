using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a non-query result.
	/// </summary>
	public class NonQueryResult : NonReaderResult
	{
		/// <summary>
		/// Initializes a new NonQueryResult instance with a given command code and value.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		public NonQueryResult(string code, object value)
			: base(code, value)
		{
		}

		/// <summary>
		/// Initializes a new NonQueryResult instance with a given command code, value and parameters.
		/// </summary>
		/// <param name="code">The command code.</param>
		/// <param name="value">The value.</param>
		/// <param name="parameters">The list of parameters.</param>
		public NonQueryResult(string code, object value, ParameterCollection parameters)
			: base(code, value, parameters)
		{
		}
	}
}
