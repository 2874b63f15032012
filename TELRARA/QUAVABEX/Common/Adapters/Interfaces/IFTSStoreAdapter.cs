namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces {
	/// <summary>
	/// Represents a programming interface adapter for FTS-server storage.
	/// </summary>
	public interface IFTSStoreAdapter { 
		/// <summary>
		/// Create new search session.
		/// </summary>
		/// <param name="sid">The session identifier.</param>
		void CreateSession(string sid);

		
		/// <summary>
		/// Fill session data.
		/// </summary>
		/// <param name="sid">The session identifier.</param>
		/// <param name="value">The session data.</param>
		void CreateSessionData(string sid, object[] value);
	}
}
