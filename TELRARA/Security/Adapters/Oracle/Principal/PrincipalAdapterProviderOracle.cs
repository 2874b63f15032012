/*
 * Creates the principal adapter for Oracle from configuration. The connection string is read under
 * the PRINCIPAL_CONNECTION_STRING key and wrapped in a DbAdapterConfiguration. It is paired with
 * the context from the inherited GetContextOrDefault to build an OracleDbAdapter, which is
 * returned as an IPrincipalAdapter. Each call builds a new adapter, and nothing is cached between
 * calls.
 */
namespace TELRARA.Security.Adapters.Oracle.Principal
{
    using System;
    using System.Data.Common;

    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Framework.Util;

    using TELRARA.Security.Common.Users;
    using TELRARA.Security.Common.Contexts;
    using TELRARA.Security.Common.Adapters.Interfaces;

    using global::Common.Logging;

    public class PrincipalAdapterProviderOracle : BaseDatabaseAdapterProvider, IPrincipalAdapterProvider
    {
        private static readonly ILog logger = LogManager.GetLogger(typeof(PrincipalAdapterProviderOracle));

        public PrincipalAdapterProviderOracle()
        {
        }

        public IPrincipalAdapter CreatePrincipalAdapter(IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            // The "as String" cast yields null when the setting is missing or is not a string, so
            // both cases fail the validation on the next line instead of reaching the adapter.
            string connectionString = configurationAdapter.GetConfiguration("PRINCIPAL_CONNECTION_STRING") as String;
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            DbAdapterConfiguration configuration = new DbAdapterConfiguration(connectionString);
            DbAdapterContext context = this.GetContextOrDefault();

            return new OracleDbAdapter(configuration, context);

        }

    
    }
}
