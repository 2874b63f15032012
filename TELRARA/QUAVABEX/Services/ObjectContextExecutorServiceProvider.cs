namespace TELRARA.QUAVABEX.Services
{
    #region Using Directives

    using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
    using TELRARA.Framework.Service.Adapters.Interfaces;
    using TELRARA.Framework.Util;
    using TELRARA.Persistence.Common.Services;

    #endregion

    /// <summary>Provides tenant object context executor service for service client. Implementation of <see cref="IObjectContextExecutorServiceProvider"/> backed by <see cref="ObjectContextExecutorService"/>.</summary>
    public class ObjectContextExecutorServiceProvider : IObjectContextExecutorServiceProvider
    {
        #region Fields

        /// <summary>The persistence service provider.</summary>
        private IDirectPersistenceServiceProvider persistenceServiceProvider;

        /// <summary>The db adapter provider.</summary>
        private IDbAdapterProvider dbAdapterProvider;

        #endregion

        #region Properties

        /// <summary>Property Named PersistenceServiceProvider with public Getter and Setter</summary>
        internal IDirectPersistenceServiceProvider PersistenceServiceProvider
        {
            // The internal setter lets code in this assembly replace the provider after
            // construction, without the constructor's null check.
            get { return this.persistenceServiceProvider; }
            set { this.persistenceServiceProvider = value; }
        }

        /// <summary>Property Named DbAdapterProvider with public Getter and Setter</summary>
        internal IDbAdapterProvider DbAdapterProvider
        {
            // The internal setter lets code in this assembly replace the provider after
            // construction, without the constructor's null check.
            get { return this.dbAdapterProvider; }
            set { this.dbAdapterProvider = value; }
        }

        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="ObjectContextExecutorServiceProvider"/> class.</summary>
        /// <param name="persistenceServiceProvider">persistence Service Provider.</param>
        /// <param name="dbAdapterProvider">db Adapter Provider.</param>
        public ObjectContextExecutorServiceProvider(IDirectPersistenceServiceProvider persistenceServiceProvider, IDbAdapterProvider dbAdapterProvider)
        {
            // Both arguments are checked before anything is stored, so Create never starts from an
            // unset provider through this constructor.
            ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");
            ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");

            this.PersistenceServiceProvider = persistenceServiceProvider;
            this.DbAdapterProvider = dbAdapterProvider;
        }

        #endregion

        #region Public Methods

        /// <summary>Create the object executor context service.</summary>
        /// <param name="configurationAdapter">configurationAdapter instance.</param>
        /// <returns>An instance of a class that implements <see cref="IObjectContextExecutorService"/>.</returns>
        public IObjectContextExecutorService Create(IConfigurationAdapter configurationAdapter)
        {
            // Each call builds a new executor service, while every service this instance creates
            // shares the same two providers; configurationAdapter is passed on without a check
            // here.
            return new ObjectContextExecutorService(configurationAdapter, this.PersistenceServiceProvider, this.DbAdapterProvider);
        }

        #endregion
    }
}
