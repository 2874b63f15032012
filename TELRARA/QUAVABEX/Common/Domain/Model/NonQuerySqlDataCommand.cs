using System;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
	/// <summary>
	/// Represents a non-query data command.
	/// </summary>
	[Serializable]
	public class NonQuerySqlDataCommand : SqlDataCommand
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public NonQuerySqlDataCommand()
			: base()
		{
		}
	}
}
