/*
 * Creates the SQL Server authorization adapter from the AUTHORIZATION_CONNECTION_STRING setting.
 * Unlike the Oracle providers, it has no base provider class and passes no DbAdapterContext, so
 * the adapter receives only its configuration. A missing or non-string setting fails validation
 * before any adapter is built.
 */
namespace TELRARA.Security.Adapters.SqlServer.Authorization
{
    using System;

    using TELRARA.Framework.Util;
    using TELRARA.Security.Common.Adapters.Interfaces;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Framework.Service.Adapters.Domain;
    
    public class AuthorizationAdapterProviderSqlServer : IAuthorizationAdapterProvider
    {
        public AuthorizationAdapterProviderSqlServer()
        {
        }

        public IAuthorizationAdapter CreateAuthorizationAdapter(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            string connectionString = configurationAdapter.GetConfiguration("AUTHORIZATION_CONNECTION_STRING") as String;
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            DbAdapterConfiguration configuration = new DbAdapterConfiguration(connectionString);
            
            return new SqlServerDbAdapter(configuration);
        }


    }

}
