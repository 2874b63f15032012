using System.Collections.Generic;
using TELRARA.QUAVABEX.Rules.Common;

namespace TELRARA.QUAVABEX.Common.Domain.Result
{
	/// <summary>
	/// Represents a collection of results.
	/// </summary>
	public class ResultCollection : List<BaseResult>
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public ResultCollection()
		{
		}
	}
}
