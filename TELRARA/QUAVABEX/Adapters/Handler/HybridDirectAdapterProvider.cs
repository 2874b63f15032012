namespace TELRARA.QUAVABEX.Adapters.Handler
{
   using TELRARA.Framework.Cache;
   using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
   using TELRARA.Framework.Service.Adapters.Interfaces;
   using TELRARA.Framework.Util;
   using TELRARA.Persistence.Common.Services;

   /// <summary>
   /// Factory class for creating hybrid direct adapters.
   /// </summary>
   public class HybridDirectAdapterProvider : ICommandAdapterProvider
   {
      /// <summary>
      /// Every cache this factory builds uses this identifier. Changing it changes the id under
      /// which each HybridDirectAdapter's cache is created.
      /// </summary>
      private const string CACHE_ID = "DirectConfiguration";
      private ICacheProvider cacheProvider;

      /// <summary>
      /// Gets or sets the cache provider.
      /// </summary>
      /// <value>The cache provider.</value>
      internal ICacheProvider CacheProvider
      {
         get { return this.cacheProvider; }
         set { this.cacheProvider = value; }
      }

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
      /// Initializes a new instance of the HybridDirectAdapterProvider class.
      /// </summary>
      /// <param name="persistenceServiceProvider">The persistence service provider.</param>
      /// <param name="cacheProvider">The cache provider.</param>
      /// <param name="dbAdapterProvider">The db adapter provider.</param>
      /// <param name="objectContextExecutorServiceProvider">The object context executor service provider.</param>
      public HybridDirectAdapterProvider(IDirectPersistenceServiceProvider persistenceServiceProvider, ICacheProvider cacheProvider, IDbAdapterProvider dbAdapterProvider, IObjectContextExecutorServiceProvider objectContextExecutorServiceProvider)
      {
         // All four providers are validated before any is stored, so a constructed factory always
         // starts with every dependency set. The internal setters skip this check.
         ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");
         ValidationHelper.ValidateNotNullObject(cacheProvider, "cacheProvider");
         ValidationHelper.ValidateNotNullObject(dbAdapterProvider, "dbAdapterProvider");
         ValidationHelper.ValidateNotNullObject(objectContextExecutorServiceProvider, "objectContextExecutorServiceProvider");

         this.PersistenceServiceProvider = persistenceServiceProvider;
         this.CacheProvider = cacheProvider;
         this.DbAdapterProvider = dbAdapterProvider;
         this.ObjectContextExecutorServiceProvider = objectContextExecutorServiceProvider;
      }

      /// <summary>
      /// See ICommandAdapterProvider
      /// </summary>
      ICommandAdapter ICommandAdapterProvider.Create(IConfigurationAdapter configurationAdapter)
      {
         // Explicit interface member; it delegates to CreateAdapter, so both entry points apply
         // the same validation.
         return this.CreateAdapter(configurationAdapter);
      }

      /// <summary>
      /// Creates a new <see cref="HybridDirectAdapter"/>.
      /// </summary>
      /// <param name="configurationAdapter">The configuration adapter.</param>
      internal ICommandAdapter CreateAdapter(IConfigurationAdapter configurationAdapter)
      {
         // This check comes first because the configuration goes to BaseCache below as well as to
         // the adapter.
         ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

         // A new BaseCache is built on every call, always under the fixed CACHE_ID and with the
         // configuration passed in. The cache provider behind it is the single instance shared by
         // every adapter this factory creates.
         BaseCache cacheManager = new BaseCache(CACHE_ID, this.CacheProvider, configurationAdapter);

         ValidationHelper.ValidateNotNullObject(cacheManager, "cacheImpl");

         // Unlike DirectAdapterProvider, the adapter also receives its own cache instance
         // alongside the shared providers.
         return new HybridDirectAdapter(configurationAdapter, this.PersistenceServiceProvider, this.DbAdapterProvider, this.ObjectContextExecutorServiceProvider, cacheManager);
      }
   }
}
