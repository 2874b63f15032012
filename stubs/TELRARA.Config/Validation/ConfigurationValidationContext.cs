// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain: the validation context it passes to validation adapters.
using TELRARA.Framework.Service.Adapters.Validation;

namespace TELRARA.Config.Common.Validation
{
	/// <summary>
	/// Validation context of a configuration (rule) validation.
	/// </summary>
	public class ConfigurationValidationContext : ValidationContext
	{
	}
}
