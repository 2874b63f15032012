namespace TELRARA.QUAVABEX.Services
{
    #region using Directives

    using TELRARA.QUAVABEX.Common.Services;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Framework.Util;
    using TELRARA.TenantRegistry.Common.Adapters.Interfaces;
    #endregion

    /// <summary> Validation adapter provider class, which creates a validation adapter.  </summary>
    public class RuleValidationAdapterProvider : IValidationAdapterProvider
    {
        #region Properties

        /// <summary> Gets or sets the data service provider. </summary>
        protected IDataServiceProvider DataServiceProvider { get; set; }

        /// <summary> Gets or sets the tenant registry configuration adapter provider. </summary>
        protected ITenantRegistryConfigurationAdapterProvider TenantRegistryConfigurationAdapterProvider { get; set; }
        #endregion

        #region Constructors

        /// <summary> Initializes a new instance of the RuleValidationAdapterProvider class. </summary>
        /// <param name="tenantRegistryConfigurationAdapterProvider">
        /// The tenant registry configuration adapter provider  that should be injected, 
        /// and which provides tenant registry configuration specific configuration adapter instances.
        /// </param>
        /// <param name="dataServiceProvider"> The data service provider. </param>
        public RuleValidationAdapterProvider(ITenantRegistryConfigurationAdapterProvider tenantRegistryConfigurationAdapterProvider, IDataServiceProvider dataServiceProvider)
        {
            // Both providers are checked before either is stored, so Create works from set
            // providers unless a derived class reassigns them through the protected setters.
            ValidationHelper.ValidateNotNullObject(dataServiceProvider, "dataServiceProvider");
            ValidationHelper.ValidateNotNullObject(tenantRegistryConfigurationAdapterProvider, "tenantRegistryConfigurationAdapterProvider");

            this.DataServiceProvider = dataServiceProvider;
            TenantRegistryConfigurationAdapterProvider = tenantRegistryConfigurationAdapterProvider;
        }
        #endregion

        #region IValidationAdapterProvider Members

        /// <summary> Creates an instance of IValidationAdapter. </summary>
        /// <param name="config">configuration adapter.</param>
        /// <returns>An instance of an object that implements IValidationAdapter.</returns>
        public IValidationAdapter Create(IConfigurationAdapter config)
        {
            // Each call returns a new adapter built only from the injected providers; config is
            // not passed on, so every configuration yields an adapter over the same providers.
            return new RuleValidationAdapter(TenantRegistryConfigurationAdapterProvider, this.DataServiceProvider);
        }
        #endregion
    }
}
