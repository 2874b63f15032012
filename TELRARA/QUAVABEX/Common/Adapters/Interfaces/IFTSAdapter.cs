namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces {
	/// <summary>
	/// Represents a programming interface FTS-server adapter.
	/// </summary>
	public interface IFTSAdapter { 
		/// <summary>
		/// Executes the search.
		/// </summary>
		/// <param name="query">The query expression.</param>
		/// <param name="sid">Generated session identifier received from FTS-server.</param>
		/// <returns></returns>
		bool Search(string query, out string sid);
	}
}
