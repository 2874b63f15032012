namespace TELRARA.Security.Adapters.SqlServer.Principal
{
    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Security.Common.Adapters.Interfaces;
	using global::Common.Logging;
    using TELRARA.Framework.Util;

    /// <summary>
    /// Defines an adapter class to enable database calls from the principal service.
    /// </summary>
    public class PrincipalAdapterProviderSqlServer : IPrincipalAdapterProvider
    {
        #region Private Static Members

        private static readonly ILog logger = LogManager.GetLogger(typeof(PrincipalAdapterProviderSqlServer));

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PrincipalAdapterProviderSqlServer"/> class.
        /// </summary>
        public PrincipalAdapterProviderSqlServer()
        {
        }

        /// <summary>
        /// Creates the principal adapter.
        /// </summary>
        /// <param name="configurationAdapter">The configuration.</param>
        /// <returns></returns>
        public IPrincipalAdapter CreatePrincipalAdapter(IConfigurationAdapter configurationAdapter)
        {
            // Must run before GetConfiguration, which would otherwise fail with a
            // NullReferenceException instead of through this check.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            // Get the connection string
            string connectionString = (string)configurationAdapter.GetConfiguration("PRINCIPAL_CONNECTION_STRING");

            // The string cast accepts null and throws InvalidCastException for any other
            // non-string value, so null is the only case left to check.
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");
            
            // Create the adapter
            DbAdapterConfiguration config = new DbAdapterConfiguration(connectionString);

            // Same adapter type as the domain provider. The two differ only in the configuration
            // key that supplies the connection string.
            return new SqlServerDbAdapter(config);
        }
    }
}
