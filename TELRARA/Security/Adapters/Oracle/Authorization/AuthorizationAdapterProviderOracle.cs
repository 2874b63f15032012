using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.Oracle.Authorization
{
    /// <summary>
    /// This class instantiate a Oracle  Authorization adapter provider.
    /// </summary>
    public class AuthorizationAdapterProviderOracle : BaseDatabaseAdapterProvider, IAuthorizationAdapterProvider
    {
        /// <summary>
        /// Creates an instance of AuthorizationAdapterProviderOracle class.
        /// </summary>
        public AuthorizationAdapterProviderOracle()
        {
        }

        /// <summary>
        /// Creates an instance of Oracle authorization adapter.
        /// </summary>
        /// <param name="configurationAdapter">Register of configuration.</param>
        /// <returns>Adapter instance.</returns>
        public IAuthorizationAdapter CreateAuthorizationAdapter(IConfigurationAdapter configurationAdapter)
        {
            // Checked first because GetConfiguration is called on this instance.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            // The cast throws InvalidCastException if the setting holds a non-string value; a
            // missing or null setting stays null and is caught by the check below.
            string connectionString = (string)configurationAdapter.GetConfiguration("AUTHORIZATION_CONNECTION_STRING");

            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            // Each call builds a new adapter from the connection string read just above.
            return new OracleDbAdapter(new DbAdapterConfiguration(connectionString), GetContextOrDefault());
        }
    }
}
