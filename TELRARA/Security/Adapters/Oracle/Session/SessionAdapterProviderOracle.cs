/*
 * Creates the Oracle session adapter from configuration. The connection string is read under the
 * SESSION_CONNECTION_STRING key, must be a non-null string, and is wrapped in a
 * DbAdapterConfiguration. That configuration is paired with the context from the inherited
 * GetContextOrDefault to build a new OracleDbAdapter on every call, so each caller gets its own
 * adapter instance.
 */
namespace TELRARA.Security.Adapters.Oracle.Session
{
    using System;

    using TELRARA.Framework.Util;
    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Security.Common.Contexts;
    using TELRARA.Security.Common.Adapters.Interfaces;

    public class SessionAdapterProviderOracle : BaseDatabaseAdapterProvider, ISessionAdapterProvider
    {

        public SessionAdapterProviderOracle()
        {
        }

        public ISessionAdapter CreateSessionAdapter(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            
            // A missing or non-string setting becomes null through the "as" cast and is rejected
            // by the validation that follows.
            string connectionString = configurationAdapter.GetConfiguration("SESSION_CONNECTION_STRING") as String;
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");
            
            DbAdapterConfiguration configuration = new DbAdapterConfiguration(connectionString);
            DbAdapterContext context = this.GetContextOrDefault();

            return new OracleDbAdapter(configuration, context);
        }

    }
}
