// Stand-in for the TELRARA TenantRegistry platform service (TELRARA.TenantRegistry.Common), which this program calls and does not contain.
// A domain's configuration is read from the host's appSettings: for each connection string key (*_CONNECTION_STRING)
// directory key (*_DIR, *_DIRECTORY_PATH) and full-text search key (FTS_*) of Consts, the value of "<domain>.<KEY>" when it is set, else of "<KEY>".
using System.Configuration;
using System.Reflection;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Configuration;
using TELRARA.Framework.Util;
using TELRARA.TenantRegistry.Common.Adapters.Domain;
using TELRARA.TenantRegistry.Common.Adapters.Interfaces;

namespace TELRARA.TenantRegistry.Adapters
{
    /// <summary>
    /// Gives a domain's configuration from the host's appSettings.
    /// </summary>
    public class AppSettingsTenantRegistryConfigurationAdapterProvider : ITenantRegistryConfigurationAdapterProvider
    {
        public IConfigurationAdapter CreateInstallationByDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            var configuration = new DictionaryConfigurationAdapter();
            foreach (FieldInfo field in typeof(Consts).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!field.IsLiteral || field.FieldType != typeof(string) || !IsDomainKey(field.Name))
                {
                    continue;
                }

                string key = (string)field.GetValue(null);
                string value = ConfigurationManager.AppSettings[TenantRegistrySettings.GetDomainKey(domain, key)] ?? ConfigurationManager.AppSettings[key];
                if (value != null)
                {
                    configuration[key] = value;
                }
            }

            return configuration;
        }

        private static bool IsDomainKey(string name)
        {
            return name.EndsWith("_CONNECTION_STRING") || name.EndsWith("_DIR") || name.EndsWith("_DIRECTORY_PATH") || name.StartsWith("FTS_");
        }
    }
}
