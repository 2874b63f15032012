// Stand-in for the TELRARA TenantRegistry platform service (TELRARA.TenantRegistry.Common), which this program calls and does not contain.
using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.TenantRegistry.Common.Services
{
    /// <summary>
    /// Tenant registry service.
    /// </summary>
    public interface ITenantRegistryService
    {
        /// <summary>
        /// Returns the system domain of a tenant.
        /// </summary>
        string GetSystemDomain(string tenant);
    }

    /// <summary>
    /// Creates tenant registry services.
    /// </summary>
    public interface ITenantRegistryServiceProvider
    {
        ITenantRegistryService Create(IConfigurationAdapter configurationAdapter);
    }
}
