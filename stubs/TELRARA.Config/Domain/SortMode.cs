// Stand-in for the TELRARA Config platform service (runtime rule configuration), which this program
// calls and does not contain: sort order of a reference table condition.
namespace TELRARA.Config.Common.Domain.Query
{
	public enum SortMode
	{
		Ascending = 0,
		Descending = 1
	}
}
