/*
 * Declares how a domain is looked up by login or by code, and how a login's type is found, with a
 * provider that builds the service from a configuration adapter.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Services
{
    /// <summary>
    /// Domain service contract.
    /// </summary>
    public interface IDomainService
    {
        DomainInfo GetDomainByLogin(string login);

        DomainInfo GetDomainByCode(string code);

        LoginType GetLoginTypeByLogin(string login);
    }

    /// <summary>
    /// Creates domain services.
    /// </summary>
    public interface IDomainServiceProvider
    {
        IDomainService Create(IConfigurationAdapter configurationAdapter);
    }
}
