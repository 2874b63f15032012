// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain. Its view model is imported by the callers but not used; the namespace
// only has to exist.
namespace TELRARA.Config.Common.Domain.View
{
	internal static class NamespaceDoc
	{
	}
}
