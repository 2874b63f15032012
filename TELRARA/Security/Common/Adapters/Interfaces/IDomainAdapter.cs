/*
 * Contract for reading, creating and deleting domains and the logins registered under them, with a
 * provider built from a configuration adapter.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Domain adapter: domains and the logins of a domain.
    /// </summary>
    public interface IDomainAdapter
    {
        DomainInfo GetDomain(string domain);

        string CreateDomain(DomainInfo info);

        void DeleteDomain(string domain);

        string CreateDomainLogin(string domain, string login, LoginType loginType);

        void DeleteDomainLogin(string domain, string login);

        /// <summary>
        /// These two lookups take only a login and no domain argument.
        /// </summary>
        DomainInfo GetDomainByLogin(string login);

        LoginType GetLoginTypeByLogin(string login);
    }

    /// <summary>
    /// Creates domain adapters.
    /// </summary>
    public interface IDomainAdapterProvider
    {
        IDomainAdapter CreateDomainAdapter(IConfigurationAdapter configurationAdapter);
    }
}
