using System;

namespace TELRARA.QUAVABEX.RuleEngine.Domain
{
	/// <summary>
	/// Model of an operation command.
	/// </summary>
	[Serializable]
	public class OperationModel
	{
	}
}
