namespace TELRARA.QUAVABEX.Rules.Common
{
	/// <summary>
	/// A compiled C# rule.
	/// </summary>
	public interface IRule
	{
		/// <summary>
		/// Runs the rule. Request and response cross application domains, so both must stay
		/// serializable.
		/// </summary>
		RuleResponse Execute(RuleContext context, RuleRequest request);
	}
}
