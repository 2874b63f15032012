// The session adapter for SQL Server imports this namespace and uses no type of it;
// the declaration lets that using directive compile.
namespace TELRARA.Security.Common.Exceptions.Credential
{
}
