using TELRARA.Framework.Security;

namespace TELRARA.QUAVABEX.Common.Services {
	/// <summary>
	/// Represents a full-text search service (FTS).
	/// </summary>
	public interface IFTSService	{
		/// <summary>
		/// Executes the search.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="query">The query text.</param>
		/// <param name="sid">The session identifier.</param>
		/// <returns></returns>
		bool Search(SecurityToken token, string domain, string query, out string sid);
	}
}
