namespace TELRARA.Security.Adapters.SqlServer.Domain
{
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Security.Common.Adapters.Interfaces;
    using TELRARA.Framework.Util;

    /// <summary>
    /// Defines an adapter class to enable database calls from the domain admin service.
    /// </summary>
    public class DomainAdapterProviderSqlServer : IDomainAdapterProvider
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DomainAdapterProviderSqlServer"/> class.
        /// </summary>
        public DomainAdapterProviderSqlServer()
        {
        }

        /// <summary>
        /// Creates the domain adapter.
        /// </summary>
        /// <param name="configurationAdapter">The configuration.</param>
        /// <returns></returns>
        public IDomainAdapter CreateDomainAdapter(IConfigurationAdapter configurationAdapter)
        {
            // Checked first because the next line dereferences configurationAdapter.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            // Get the connection string
            string connectionString = (string)configurationAdapter.GetConfiguration("DOMAIN_CONNECTION_STRING");

            // A null setting passes the string cast above, so it is rejected here; a non-string
            // value has already thrown InvalidCastException.
            ValidationHelper.ValidateNotNullObject(connectionString, "connectionString");

            // Create the adapter
            DbAdapterConfiguration config = new DbAdapterConfiguration(connectionString);

            // Each call builds a new adapter, and this type must implement both IDomainAdapter and
            // IPrincipalAdapter.
            return new SqlServerDbAdapter(config);
        }
    }
}
