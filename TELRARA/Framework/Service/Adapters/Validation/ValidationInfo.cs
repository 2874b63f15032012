namespace TELRARA.Framework.Service.Adapters.Validation
{
	/// <summary>
	/// A collection of validation items whose subjects are strings.
	/// </summary>
	public class ValidationInfo : BaseValidationInfo<string>
	{
	}
}
