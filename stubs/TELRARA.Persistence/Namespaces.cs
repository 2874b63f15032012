// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain. These namespaces of it are imported by the
// callers but nothing in them is used; they only have to exist.
namespace TELRARA.Persistence.Common.Adapters
{
	internal static class NamespaceDoc
	{
	}
}

namespace TELRARA.Persistence.Common.Linq
{
	internal static class NamespaceDoc
	{
	}
}

namespace TELRARA.Persistence.Common.Domain.Model
{
	internal static class NamespaceDoc
	{
	}
}

namespace TELRARA.Persistence.Common.Domain.Condition
{
	internal static class NamespaceDoc
	{
	}
}

namespace TELRARA.Persistence.Query.Adapters
{
	internal static class NamespaceDoc
	{
	}
}
