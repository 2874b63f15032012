namespace TELRARA.QUAVABEX.Common.Messages
{
	/// <summary>
	/// Format of the data sent to the callback of an asynchronous rule execution.
	/// </summary>
	public enum CallbackType
	{
		/// <summary>
		/// Json makes EndExecuteAsync send JSON; any other value sends the XML form.
		/// </summary>
		Json,
		Xml
	}
}
