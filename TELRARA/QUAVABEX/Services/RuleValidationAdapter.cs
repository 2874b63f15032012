namespace TELRARA.QUAVABEX.Services
{
    #region using Directives

    using TELRARA.QUAVABEX.Common.Services;
    using TELRARA.Config.Common.Validation;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Framework.Service.Adapters.Validation;
    using TELRARA.Framework.Util;
    using TELRARA.Framework.Security;
    using TELRARA.TenantRegistry.Common.Adapters.Interfaces;
    using global::Common.Logging;

    #endregion

    /// <summary>
    /// Implementation of <see cref="IValidationAdapter"/>. 
    /// <see cref="IValidationAdapter"/> is an adapter to TELRARA QUAVABEX framework. 
    /// Validation adapter implements tenant specific rules for quavabex framework service.
    /// </summary>
    internal class RuleValidationAdapter : IValidationAdapter
    {
        #region Fields

        /// <summary> logger instance to log the logs. </summary>
        private static readonly ILog logger = LogManager.GetLogger(typeof(RuleValidationAdapter));

        #endregion

        #region Properties

        /// <summary> Gets or sets the data service provider. </summary>
        protected IDataServiceProvider DataServiceProvider { get; set; }

        /// <summary> Gets or sets the tenant registry configuration adapter provider. </summary>
        protected ITenantRegistryConfigurationAdapterProvider TenantRegistryConfigurationAdapterProvider { get; set; }
        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="RuleValidationAdapter" /> class.</summary>
        /// <param name="tenantRegistryConfigurationAdapterProvider">The tenant registry configuration adapter provider  that should be injected, 
        ///     and which provides tenant registry configuration specific configuration adapter instances.</param>
        /// <param name="dataServiceProvider">The data service provider.</param>
        public RuleValidationAdapter(ITenantRegistryConfigurationAdapterProvider tenantRegistryConfigurationAdapterProvider, IDataServiceProvider dataServiceProvider)
        {
            // Both providers are required. GetService and GetConfigurationAdapterByDomain use them
            // without further checks.
            ValidationHelper.ValidateNotNullObject(dataServiceProvider, "dataServiceProvider");
            ValidationHelper.ValidateNotNullObject(tenantRegistryConfigurationAdapterProvider, "tenantRegistryConfigurationAdapterProvider");

            this.TenantRegistryConfigurationAdapterProvider = tenantRegistryConfigurationAdapterProvider;
            DataServiceProvider = dataServiceProvider;
        }
        #endregion

        #region IValidationAdapter Members

        /// <summary> Validates the specified token, domain, version code, context parameters. </summary>
        /// <param name="token">Security token of the user</param>
        /// <param name="domain">Installation Domain</param>
        /// <param name="versionCode">The installation Version code.</param>
        /// <param name="context">The configuration validation context.</param>
        /// <returns>Validation info containing list of validation result.</returns>
        public ValidationInfo Validate(SecurityToken token, string domain, string versionCode, ValidationContext context)
        {
            // Only configuration validation contexts are handled. Any other context, including
            // null, returns an empty result before any service is resolved.
            var configurationContext = context as ConfigurationValidationContext;

            if (configurationContext == null)
            {
                return new ValidationInfo();
            }

            // Resolving the service validates the domain and queries the tenant registry. A bad
            // domain therefore throws here, even though the returned ValidationInfo is always
            // empty.
            var dataService = this.GetService(domain);

            logger.Debug(":::Rule validate....");
            return new ValidationInfo();
        }
        #endregion

        #region Methods

        /// <summary> Gets quavabex framework service instance on the basis of domain parameter, 
        /// as each tenant has it's own database, so service instance will be tenant specific . </summary>
        /// <param name="domain"> The domain. </param>
        /// <returns> Returns a tenant specific <see cref="IDataService"/> instance. </returns>
        protected virtual IDataService GetService(string domain)
        {
            // Each call builds a new configuration adapter and data service. Nothing is cached per
            // domain, so repeated validations repeat the registry lookup.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            
            var configAdapter = this.GetConfigurationAdapterByDomain(domain);

            return this.DataServiceProvider.Create(configAdapter);
        }

        /// <summary> Gets configuration adapter on the  basis of domain, as each tenant installation 
        /// will have separate domain. </summary>
        /// <param name="domain"> The domain. </param>
        /// <returns> Returns a tenant specific <see cref="IConfigurationAdapter"/> instance. </returns>
        protected virtual IConfigurationAdapter GetConfigurationAdapterByDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
          
            // This is virtual so a subclass can resolve a domain's configuration another way. The
            // default asks the tenant registry for the installation that matches the domain.
            return this.TenantRegistryConfigurationAdapterProvider.CreateInstallationByDomain(domain);
        }
        #endregion
    }
}
