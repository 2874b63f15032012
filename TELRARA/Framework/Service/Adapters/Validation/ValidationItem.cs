namespace TELRARA.Framework.Service.Adapters.Validation
{
	/// <summary>
	/// A validation item whose subject is a string.
	/// </summary>
	public class ValidationItem : BaseValidationItem<string>
	{
	}
}
