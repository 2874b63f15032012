/*
 * Builds Oracle authentication adapters: each call reads the connection string from configuration
 * and pairs it with the context that GetContextOrDefault returns.
 */
namespace TELRARA.Security.Adapters.Oracle.Authentication
{
    using System;

    using TELRARA.Framework.Util;
    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Security.Common.Adapters.Interfaces;

    /// <summary>
    /// This class instantiate a Oracle authentication adapter provider.
    /// </summary>
    public class AuthenticationAdapterProviderOracle : BaseDatabaseAdapterProvider, IAuthenticationAdapterProvider
    {
        public AuthenticationAdapterProviderOracle()
        {
        }

        public IAuthenticationAdapter CreateAuthenticationAdapter(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            // The as cast yields null when the setting is missing or not a string, and the next
            // check turns that into ArgumentNullException; an empty string passes that check.
            string connectionString = configurationAdapter.GetConfiguration("AUTHENTICATION_CONNECTION_STRING") as String;
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            DbAdapterConfiguration configuration = new DbAdapterConfiguration(connectionString);
            DbAdapterContext context = this.GetContextOrDefault();

            return new OracleDbAdapter(configuration, context);
        }
    }
}
