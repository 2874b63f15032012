namespace TELRARA.QUAVABEX.Services
{
    #region Using Directives

    using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
    using TELRARA.QUAVABEX.Common.Services;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using IStoreAdapterProvider = TELRARA.QUAVABEX.Common.Adapters.Interfaces.IStoreAdapterProvider;
    using TELRARA.Framework.Util;
    using TELRARA.Messaging.Common.Services;
    using TELRARA.Audit.Common.Services;

    #endregion

    /// <summary>Provides application data service for service client. Implementation of <see cref="IDataServiceProvider"/> backed by <see cref="DataService"/>.</summary>
    public class DataServiceProvider : IDataServiceProvider
    {
        #region Fields

        /// <summary>The command adapter provider.</summary>
        private ICommandAdapterProvider commandAdapterProvider;

        /// <summary>The store adapter provider.</summary>
        private IStoreAdapterProvider storeAdapterProvider;

        #endregion

        #region Properties

        /// <summary>Property Named CommandAdapterProvider with public Getter and Setter</summary>
        internal ICommandAdapterProvider CommandAdapterProvider
        {
            get { return this.commandAdapterProvider; }
            set { this.commandAdapterProvider = value; }
        }

        /// <summary>Property Named StoreAdapterProvider with public Getter and Setter</summary>
        internal IStoreAdapterProvider StoreAdapterProvider
        {
            get { return this.storeAdapterProvider; }
            set { this.storeAdapterProvider = value; }
        }

        /// <summary> Gets or sets the messaging service provider. </summary>
        internal IMessagingServiceProvider MessagingServiceProvider { get; set; }

        /// <summary> Gets or sets the audit message service provider. </summary>
        protected IAuditMessageServiceProvider AuditMessageServiceProvider { get; set; }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="DataServiceProvider"/> class.</summary>
        /// <param name="commandAdapterProvider">command Adapter Provider.</param>
        /// <param name="storeAdapterProvider">store Adapter Provider.</param>
        /// <param name="messagingServiceProvider">messaging Service Provider.</param>
        /// <param name="auditMessageServiceProvider">audit Message Service Provider.</param>
        public DataServiceProvider(
            ICommandAdapterProvider commandAdapterProvider, IStoreAdapterProvider storeAdapterProvider, 
            IMessagingServiceProvider messagingServiceProvider, IAuditMessageServiceProvider auditMessageServiceProvider)
        {
            // Each dependency is rejected here when null, so Create can hand them to DataService
            // without checking them again.
            ValidationHelper.ValidateNotNullObject(commandAdapterProvider, "commandAdapterProvider");
            ValidationHelper.ValidateNotNullObject(storeAdapterProvider, "storeAdapterProvider");
            ValidationHelper.ValidateNotNullObject(messagingServiceProvider, "messagingServiceProvider");
            ValidationHelper.ValidateNotNullObject(auditMessageServiceProvider, "auditMessageServiceProvider");

            // Assignment goes through the internal setters. Code in the same assembly can replace
            // a provider after construction, and every later Create call then uses the
            // replacement.
            this.CommandAdapterProvider = commandAdapterProvider;
            this.StoreAdapterProvider = storeAdapterProvider;
            this.MessagingServiceProvider = messagingServiceProvider;
            this.AuditMessageServiceProvider = auditMessageServiceProvider;
        }

        #endregion

        #region Public Methods

        /// <summary>Create the data Service.</summary>
        /// <param name="configurationAdapter">configurationAdapter instance.</param>
        /// <returns>Instance of a class that implements <see cref="IDataService"/>.</returns>
        public IDataService Create(IConfigurationAdapter configurationAdapter)
        {
            // Only the configuration adapter is checked per call. The other dependencies were
            // checked once in the constructor.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            // Each call builds a new DataService that shares this provider's dependency instances.
            // Nothing is cached between calls.
            return new DataService(configurationAdapter, this.CommandAdapterProvider, this.StoreAdapterProvider, this.MessagingServiceProvider, this.AuditMessageServiceProvider);
        }
        #endregion
    }
}
