namespace TELRARA.QUAVABEX.Adapters.Handler
{
   using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
   using TELRARA.Framework.Service.Adapters.Interfaces;
   using TELRARA.Framework.Util;
   using TELRARA.Persistence.Common.Services;

   /// <summary>
   /// Factory class for creating direct adapters.
   /// </summary>
   public class DirectAdapterProvider : ICommandAdapterProvider
   {
      private IDbAdapterProvider dbAdapterProvider;

      /// <summary>
      /// Gets or sets the DB adapter provider.
      /// </summary>
      /// <value>The DB adapter provider.</value>
      internal IDbAdapterProvider DbAdapterProvider
      {
         get { return this.dbAdapterProvider; }
         set { this.dbAdapterProvider = value; }
      }

      private IDirectPersistenceServiceProvider persistenceServiceProvider;

      /// <summary>
      /// Gets or sets the persistence service provider.
      /// </summary>
      /// <value>The persistence service provider.</value>
      internal IDirectPersistenceServiceProvider PersistenceServiceProvider
      {
         get { return this.persistenceServiceProvider; }
         set { this.persistenceServiceProvider = value; }
      }

      private IObjectContextExecutorServiceProvider objectContextExecutorServiceProvider;

      /// <summary>
      /// Gets or sets the object context executor service provider.
      /// </summary>
      /// <value>The object context executor service provider.</value>
      internal IObjectContextExecutorServiceProvider ObjectContextExecutorServiceProvider
      {
         get { return this.objectContextExecutorServiceProvider; }
         set { this.objectContextExecutorServiceProvider = value; }
      }

      /// <summary>
      /// Initializes a new instance of the <see cref="DirectAdapterProvider"/> class.
      /// </summary>
      /// <param name="persistenceServiceProvider">The persistence service provider.</param>
      /// <param name="dbAdapterProvider">The db adapter provider.</param>
      /// <param name="objectContextExecutorServiceProvider">The object context executor service provider.</param>
      public DirectAdapterProvider(IDirectPersistenceServiceProvider persistenceServiceProvider, IDbAdapterProvider dbAdapterProvider, IObjectContextExecutorServiceProvider objectContextExecutorServiceProvider)
      {
         // All three providers are checked before any is stored, so a constructed instance always
         // starts with every dependency set. The internal setters below do not repeat this check.
         ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");
         ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");
         ValidationHelper.ValidateNotNullObject(objectContextExecutorServiceProvider, "objectContextExecutorServiceProvider");

         this.PersistenceServiceProvider = persistenceServiceProvider;
         this.DbAdapterProvider = dbAdapterProvider;
         this.ObjectContextExecutorServiceProvider = objectContextExecutorServiceProvider;
      }

      /// <summary>
      /// See ICommandAdapterProvider
      /// </summary>
      ICommandAdapter ICommandAdapterProvider.Create(IConfigurationAdapter configurationAdapter)
      {
         // Explicit interface member: it is reachable only through ICommandAdapterProvider.
         // In-assembly callers can use CreateAdapter directly, and both paths share the same null
         // check.
         return this.CreateAdapter(configurationAdapter);
      }

      /// <summary>
      /// Creates a new <see cref="DirectAdapter"/>.
      /// </summary>
      /// <param name="configurationAdapter">The configuration adapter.</param>
      internal ICommandAdapter CreateAdapter(IConfigurationAdapter configurationAdapter)
      {
         // A null configuration is rejected here, before any adapter is built.
         ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");
         
         // Each call yields a new adapter, but all adapters from one provider share the same three
         // provider instances.
         return new DirectAdapter(configurationAdapter, this.PersistenceServiceProvider, this.DbAdapterProvider, this.ObjectContextExecutorServiceProvider);
      }
   }
}
