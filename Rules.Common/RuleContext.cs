using System;

namespace TELRARA.QUAVABEX.Rules.Common
{
	/// <summary>
	/// Context of a compiled rule's execution.
	/// </summary>
	[Serializable]
	public class RuleContext
	{
	}
}
