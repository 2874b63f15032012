// Stand-in for the TELRARA TenantRegistry platform service (TELRARA.TenantRegistry.Common), which this program calls and does not contain.
// A tenant's system domain is read from the host's appSettings key "TenantRegistry.SystemDomain.<tenant>";
// without that key the tenant is its own system domain.
using System.Configuration;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.TenantRegistry.Common.Adapters.Domain;
using TELRARA.TenantRegistry.Common.Services;

namespace TELRARA.TenantRegistry.Services
{
    /// <summary>
    /// Creates tenant registry services over the host's appSettings.
    /// </summary>
    public class AppSettingsTenantRegistryServiceProvider : ITenantRegistryServiceProvider
    {
        public ITenantRegistryService Create(IConfigurationAdapter configurationAdapter)
        {
            return new AppSettingsTenantRegistryService();
        }
    }

    /// <summary>
    /// Tenant registry service over the host's appSettings.
    /// </summary>
    public class AppSettingsTenantRegistryService : ITenantRegistryService
    {
        public string GetSystemDomain(string tenant)
        {
            ValidationHelper.ValidateNotNullString(tenant, "tenant");

            string systemDomain = ConfigurationManager.AppSettings[TenantRegistrySettings.SystemDomainKeyPrefix + tenant];
            return string.IsNullOrEmpty(systemDomain) ? tenant : systemDomain;
        }
    }
}
