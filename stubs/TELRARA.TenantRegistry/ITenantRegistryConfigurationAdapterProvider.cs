// Stand-in for the TELRARA TenantRegistry platform service (TELRARA.TenantRegistry.Common), which this program calls and does not contain.
using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.TenantRegistry.Common.Adapters.Interfaces
{
    /// <summary>
    /// Gives the configuration of a domain.
    /// </summary>
    public interface ITenantRegistryConfigurationAdapterProvider
    {
        /// <summary>
        /// Returns the configuration adapter of the domain (its connection strings and directories).
        /// </summary>
        IConfigurationAdapter CreateInstallationByDomain(string domain);
    }
}
