using System;

namespace TELRARA.QUAVABEX.Common.Domain.Model
{
	/// <summary>
	/// Represents a scalar data command
	/// </summary>
	[Serializable]
	public class ScalarSqlDataCommand : SqlDataCommand
	{
		/// <summary>
		/// Deafult constructor.
		/// </summary>
		public ScalarSqlDataCommand()
			: base()
		{
		}
	}
}
