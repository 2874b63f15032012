// Stand-in for the TELRARA TenantRegistry platform service (TELRARA.TenantRegistry.Common), which this program calls and does not contain.
namespace TELRARA.TenantRegistry.Common.Adapters.Domain
{
    /// <summary>
    /// The keys of the host's appSettings that the tenant registry answers from.
    /// </summary>
    public static class TenantRegistrySettings
    {
        /// <summary>
        /// Prefix of the key naming a tenant's system domain: "TenantRegistry.SystemDomain.&lt;tenant&gt;".
        /// </summary>
        public const string SystemDomainKeyPrefix = "TenantRegistry.SystemDomain.";

        /// <summary>
        /// The key of a domain's configuration value: "&lt;domain&gt;.&lt;key&gt;".
        /// </summary>
        public static string GetDomainKey(string domain, string key)
        {
            return domain + "." + key;
        }
    }
}
