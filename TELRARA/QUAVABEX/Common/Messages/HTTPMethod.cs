namespace TELRARA.QUAVABEX.Common.Messages
{
	/// <summary>
	/// HTTP method used to call the callback of an asynchronous rule execution.
	/// </summary>
	public enum HTTPMethod
	{
		/// <summary>
		/// Get sends the data in the query; Post puts only the token there.
		/// </summary>
		Get,
		Post
	}
}
