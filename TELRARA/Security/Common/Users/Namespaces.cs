// The Oracle principal and session adapter providers import these namespaces and use no type of them;
// the declarations let those using directives compile.
namespace TELRARA.Security.Common.Users
{
}

namespace TELRARA.Security.Common.Contexts
{
}
