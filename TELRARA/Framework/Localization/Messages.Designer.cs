namespace TELRARA.Framework.Localization {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("DMKSoftware.CodeGenerators.Tools.StronglyTypedResourceBuilderEx", "2.6.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=true)]
    public class Messages {
        
        private static System.Resources.ResourceManager _resourceManager;
        
        private static object _internalSyncObject;

        private static System.Globalization.CultureInfo _resourceCulture;

        public static object InternalSyncObject {
            get {
                if ((object.ReferenceEquals(_internalSyncObject, null))) {
                    System.Threading.Interlocked.CompareExchange(ref _internalSyncObject, new object(), null);
                }
                return _internalSyncObject;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager {
            get {
                if ((object.ReferenceEquals(_resourceManager, null))) {
                    System.Threading.Monitor.Enter(InternalSyncObject);
                    try {
                        if ((object.ReferenceEquals(_resourceManager, null))) {
                            System.Threading.Interlocked.Exchange(ref _resourceManager, 
                                        new System.Resources.ResourceManager("TELRARA.Framework.Localization.Messages", typeof(Messages).Assembly));
                        }
                    }
                    finally {
                        System.Threading.Monitor.Exit(InternalSyncObject);
                    }
                }
                return _resourceManager;
            }
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public static System.Globalization.CultureInfo Culture {
            get {
                return _resourceCulture;
            }
            set {
                _resourceCulture = value;
            }
        }

        public Messages()
        {
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        public static string Cache_Clear {
            get {
                return ResourceManager.GetString("Cache_Clear", _resourceCulture);
            }
        }        
        
        /// <summary>
        ///   Looks up a localized string similar to Attempted to use an unsupported concurrency strategy (&apos;{0}&apos;).
        /// </summary>
        public static string Cache_ConcurrencyStrategyIsNotSupported {
            get {
                return ResourceManager.GetString("Cache_ConcurrencyStrategyIsNotSupported", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to create cache using concurrency strategy &apos;{0}&apos; for region &apos;{1}&apos;.
        /// </summary>
        public static string Cache_CreateCacheConcurrentStrategy {
            get {
                return ResourceManager.GetString("Cache_CreateCacheConcurrentStrategy", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: DbCacheAdapter cannot be null!.
        /// </summary>
        public static string Cache_DbCache_AdapterNull {
            get {
                return ResourceManager.GetString("Cache_DbCache_AdapterNull", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: DbCacheAdapter of type &quot;{0}&quot; is not supported!.
        /// </summary>
        public static string Cache_DbCache_AdapterTypeNotSupported {
            get {
                return ResourceManager.GetString("Cache_DbCache_AdapterTypeNotSupported", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Adding new cache region &quot;{0}&quot; with cacheTimeout {1} s.
        /// </summary>
        public static string Cache_DbCache_BuildCache {
            get {
                return ResourceManager.GetString("Cache_DbCache_BuildCache", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to save {0} to SqlCacheStore: {1}.
        /// </summary>
        public static string Cache_DbCache_CannotSave {
            get {
                return ResourceManager.GetString("Cache_DbCache_CannotSave", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Connection failed: {0}.
        /// </summary>
        public static string Cache_DbCache_ConnectionFailed {
            get {
                return ResourceManager.GetString("Cache_DbCache_ConnectionFailed", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: DbCacheAdapter requires a IDbConnection.
        /// </summary>
        public static string Cache_DbCache_ConnectionNull {
            get {
                return ResourceManager.GetString("Cache_DbCache_ConnectionNull", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Object Expired! Cached On {0}.
        /// </summary>
        public static string Cache_DbCache_Expiration {
            get {
                return ResourceManager.GetString("Cache_DbCache_Expiration", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Fetch object from db: {0}.
        /// </summary>
        public static string Cache_DbCache_Fetch_Object {
            get {
                return ResourceManager.GetString("Cache_DbCache_Fetch_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: key is null!.
        /// </summary>
        public static string Cache_DbCache_NullKey {
            get {
                return ResourceManager.GetString("Cache_DbCache_NullKey", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Value cannot be null.
        /// </summary>
        public static string Cache_DbCache_NullValue {
            get {
                return ResourceManager.GetString("Cache_DbCache_NullValue", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Object {0} was automatically removed from cache because entity record was deleted from db.
        /// </summary>
        public static string Cache_DbCache_RemoveObjectEvent {
            get {
                return ResourceManager.GetString("Cache_DbCache_RemoveObjectEvent", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Setting key {0} to new value.
        /// </summary>
        public static string Cache_DbCache_SetValue {
            get {
                return ResourceManager.GetString("Cache_DbCache_SetValue", _resourceCulture);
            }
        }        
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Remove object from cache: {0}.
        /// </summary>
        public static string Cache_DbCached_RemoveObject {
            get {
                return ResourceManager.GetString("Cache_DbCached_RemoveObject", _resourceCulture);
            }
        }        
        
        /// <summary>
        ///   Looks up a localized string similar to Method &apos;{0}&apos; implementation is missing or not complete.
        /// </summary>
        public static string Cache_External_NotImplementedException {
            get {
                return ResourceManager.GetString("Cache_External_NotImplementedException", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General exception raised: {0}. Please review your configuration settings..
        /// </summary>
        public static string Cache_GeneralException {
            get {
                return ResourceManager.GetString("Cache_GeneralException", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Fetch object from local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Fetch_Local_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Fetch_Local_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Fetch object from MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Fetch_MemCached_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Fetch_MemCached_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Found object in local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Found_Local_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Found_Local_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Found object in MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Found_MemCached_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Found_MemCached_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache local cache inserted into distributed cache!.
        /// </summary>
        public static string Cache_HybridCache_ProviderInitialized {
            get {
                return ResourceManager.GetString("Cache_HybridCache_ProviderInitialized", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache started!.
        /// </summary>
        public static string Cache_HybridCache_ProviderStarted {
            get {
                return ResourceManager.GetString("Cache_HybridCache_ProviderStarted", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache stopped!.
        /// </summary>
        public static string Cache_HybridCache_ProviderStopped {
            get {
                return ResourceManager.GetString("Cache_HybridCache_ProviderStopped", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Remove object from local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Remove_Local_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Remove_Local_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Remove object from MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Remove_MemCached_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Remove_MemCached_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Store object in local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Store_Local_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Store_Local_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Store object in MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Store_MemCached_Object {
            get {
                return ResourceManager.GetString("Cache_HybridCache_Store_MemCached_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching with expiration time enabled, distributed cache disabled, provider [{0}], operation [Put].
        /// </summary>
        public static string Cache_HybridCachePutTime {
            get {
                return ResourceManager.GetString("Cache_HybridCachePutTime", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item &apos;{0}&apos; is already cached.
        /// </summary>
        public static string Cache_ItemAlreadyCached {
            get {
                return ResourceManager.GetString("Cache_ItemAlreadyCached", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cached item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemCached {
            get {
                return ResourceManager.GetString("Cache_ItemCached", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching item with key &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemCaching {
            get {
                return ResourceManager.GetString("Cache_ItemCaching", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clearing item for key &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemClearing {
            get {
                return ResourceManager.GetString("Cache_ItemClearing", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item found in cache: &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemFound {
            get {
                return ResourceManager.GetString("Cache_ItemFound", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item &apos;{0}&apos; inserted to cache.
        /// </summary>
        public static string Cache_ItemInserted {
            get {
                return ResourceManager.GetString("Cache_ItemInserted", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inserting item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemInserting {
            get {
                return ResourceManager.GetString("Cache_ItemInserting", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INVALIDATE! cached item &apos;{0}&apos; after {1} ms.
        /// </summary>
        public static string Cache_ItemInvalidating {
            get {
                return ResourceManager.GetString("Cache_ItemInvalidating", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INVALIDATE! cached metadata &apos;{0}&apos; after {1} ms.
        /// </summary>
        public static string Cache_ItemInvalidating2 {
            get {
                return ResourceManager.GetString("Cache_ItemInvalidating2", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locking item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemLocked {
            get {
                return ResourceManager.GetString("Cache_ItemLocked", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Looking up &apos;{0}&apos; in cache.
        /// </summary>
        public static string Cache_ItemLookup {
            get {
                return ResourceManager.GetString("Cache_ItemLookup", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cache item &apos;{0}&apos; not found.
        /// </summary>
        public static string Cache_ItemNotFound {
            get {
                return ResourceManager.GetString("Cache_ItemNotFound", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Releasing lock on item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemReleasing {
            get {
                return ResourceManager.GetString("Cache_ItemReleasing", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing item &apos;{0}&apos; from cache.
        /// </summary>
        public static string Cache_ItemRemoving {
            get {
                return ResourceManager.GetString("Cache_ItemRemoving", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item &apos;{0}&apos; updated.
        /// </summary>
        public static string Cache_ItemUpdated {
            get {
                return ResourceManager.GetString("Cache_ItemUpdated", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemUpdating {
            get {
                return ResourceManager.GetString("Cache_ItemUpdating", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Add MemCached server configuration [{0}]!.
        /// </summary>
        public static string Cache_MemCached_AddConfiguration {
            get {
                return ResourceManager.GetString("Cache_MemCached_AddConfiguration", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Adding new cache region &quot;{0}&quot; with cacheTimeout {1} seconds!.
        /// </summary>
        public static string Cache_MemCached_BuildCache {
            get {
                return ResourceManager.GetString("Cache_MemCached_BuildCache", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to save {0} to MemCachedCacheStore: {1}.
        /// </summary>
        public static string Cache_MemCached_CannotSave {
            get {
                return ResourceManager.GetString("Cache_MemCached_CannotSave", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Compression enabled [{0}]!.
        /// </summary>
        public static string Cache_MemCached_Compression_Enabled {
            get {
                return ResourceManager.GetString("Cache_MemCached_Compression_Enabled", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Object Expired! Cached On {0}.
        /// </summary>
        public static string Cache_MemCached_Expiration {
            get {
                return ResourceManager.GetString("Cache_MemCached_Expiration", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Failover enabled, reset time has been set to [{0}] seconds.
        /// </summary>
        public static string Cache_MemCached_Failover {
            get {
                return ResourceManager.GetString("Cache_MemCached_Failover", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Fetch object from MemcachedCache: {0}.
        /// </summary>
        public static string Cache_MemCached_Fetch_Object {
            get {
                return ResourceManager.GetString("Cache_MemCached_Fetch_Object", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Initial connections active [{0}].
        /// </summary>
        public static string Cache_MemCached_Initial_Connections {
            get {
                return ResourceManager.GetString("Cache_MemCached_Initial_Connections", _resourceCulture);
            }
        }        
        
        public static string Cache_MemCached_InvalidConfiguration {
            get {
                return ResourceManager.GetString("Cache_MemCached_InvalidConfiguration", _resourceCulture);
            }
        }
        
        public static string Cache_MemCached_InvalidPort {
            get {
                return ResourceManager.GetString("Cache_MemCached_InvalidPort", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Sleep time between maintenance of pool is set to [{0}].
        /// </summary>
        public static string Cache_MemCached_Maintenance_Sleep {
            get {
                return ResourceManager.GetString("Cache_MemCached_Maintenance_Sleep", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Maximum active busy connections are [{0}].
        /// </summary>
        public static string Cache_MemCached_Max_Busy {
            get {
                return ResourceManager.GetString("Cache_MemCached_Max_Busy", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Maximum active connections are [{0}].
        /// </summary>
        public static string Cache_MemCached_Max_Connections {
            get {
                return ResourceManager.GetString("Cache_MemCached_Max_Connections", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Maximum idle socket is [{0}].
        /// </summary>
        public static string Cache_MemCached_Max_Idle {
            get {
                return ResourceManager.GetString("Cache_MemCached_Max_Idle", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Sockets to create on start [{0}].
        /// </summary>
        public static string Cache_MemCached_Min_Connections {
            get {
                return ResourceManager.GetString("Cache_MemCached_Min_Connections", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Nagle&apos;s algorithm on TCP sockets was [{0}].
        /// </summary>
        public static string Cache_MemCached_Nagle {
            get {
                return ResourceManager.GetString("Cache_MemCached_Nagle", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: key is null!.
        /// </summary>
        public static string Cache_MemCached_NullKey {
            get {
                return ResourceManager.GetString("Cache_MemCached_NullKey", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Value cannot be null.
        /// </summary>
        public static string Cache_MemCached_NullValue {
            get {
                return ResourceManager.GetString("Cache_MemCached_NullValue", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Remove object from MemCachedCache: {0}.
        /// </summary>
        public static string Cache_MemCached_RemoveObject {
            get {
                return ResourceManager.GetString("Cache_MemCached_RemoveObject", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Setting key {0} to new value.
        /// </summary>
        public static string Cache_MemCached_SetValue {
            get {
                return ResourceManager.GetString("Cache_MemCached_SetValue", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Socket connection timeout [{0}].
        /// </summary>
        public static string Cache_MemCached_Socket_Connection_Timeout {
            get {
                return ResourceManager.GetString("Cache_MemCached_Socket_Connection_Timeout", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Socket read timeout [{0}].
        /// </summary>
        public static string Cache_MemCached_Socket_Timeout {
            get {
                return ResourceManager.GetString("Cache_MemCached_Socket_Timeout", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minimal puts are not supported as parameter, minimal puts are supported only in enterprise version!.
        /// </summary>
        public static string Cache_MinimalPutsNotSupported {
            get {
                return ResourceManager.GetString("Cache_MinimalPutsNotSupported", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Queue Cache Max Capacity, Only Matters if Queue Cache is Used: {0}.
        /// </summary>
        public static string Cache_QueueCacheMaxCapacity {
            get {
                return ResourceManager.GetString("Cache_QueueCacheMaxCapacity", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object time out greater than one hour will not be cached. Time out: {0} seconds.
        /// </summary>
        public static string Cache_ShortExpirationTimeout {
            get {
                return ResourceManager.GetString("Cache_ShortExpirationTimeout", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to destroy provider.
        /// </summary>
        public static string Cache_UnableToDestroy {
            get {
                return ResourceManager.GetString("Cache_UnableToDestroy", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;Caching runtime - {1}&apos; said {0}.
        /// </summary>
        public static string Cache_UnhandledException {
            get {
                return ResourceManager.GetString("Cache_UnhandledException", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching runtime error:
        ///{0}.
        ///This is caching version {1} sending from {2}.
        /// </summary>
        public static string Cache_UnhandledExceptionFull {
            get {
                return ResourceManager.GetString("Cache_UnhandledExceptionFull", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Update read only item {0} error!.
        /// </summary>
        public static string Cache_UpdateReadOnlyItemError {
            get {
                return ResourceManager.GetString("Cache_UpdateReadOnlyItemError", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to must be greater than zero.
        /// </summary>
        public static string Util_DurationShouldBeLongerThenZero {
            get {
                return ResourceManager.GetString("Util_DurationShouldBeLongerThenZero", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid format.
        /// </summary>
        public static string Util_InvalidGuidFormat {
            get {
                return ResourceManager.GetString("Util_InvalidGuidFormat", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to cannot be null.
        /// </summary>
        public static string Util_ParameterCannotBeNull {
            get {
                return ResourceManager.GetString("Util_ParameterCannotBeNull", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to length should be less then {1}.
        /// </summary>
        public static string Util_ParameterLengthShouldBeLess {
            get {
                return ResourceManager.GetString("Util_ParameterLengthShouldBeLess", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to must not be &apos;0&apos;.
        /// </summary>
        public static string Util_ParameterShouldNotBeZero {
            get {
                return ResourceManager.GetString("Util_ParameterShouldNotBeZero", _resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value &apos;{0}&apos; must be greater then &apos;{1}&apos;.
        /// </summary>
        public static string Util_ValueMustBeGreaterThanValue {
            get {
                return ResourceManager.GetString("Util_ValueMustBeGreaterThanValue", _resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attempted to use an unsupported concurrency strategy (&apos;{0}&apos;).
        /// </summary>
        public static string Cache_ConcurrencyStrategyIsNotSupportedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ConcurrencyStrategyIsNotSupported, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to create cache using concurrency strategy &apos;{0}&apos; for region &apos;{1}&apos;.
        /// </summary>
        public static string Cache_CreateCacheConcurrentStrategyFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_CreateCacheConcurrentStrategy, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: DbCacheAdapter of type &quot;{0}&quot; is not supported!.
        /// </summary>
        public static string Cache_DbCache_AdapterTypeNotSupportedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCache_AdapterTypeNotSupported, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Adding new cache region &quot;{0}&quot; with cacheTimeout {1} s.
        /// </summary>
        public static string Cache_DbCache_BuildCacheFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_DbCache_BuildCache, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to save {0} to SqlCacheStore: {1}.
        /// </summary>
        public static string Cache_DbCache_CannotSaveFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_DbCache_CannotSave, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Connection failed: {0}.
        /// </summary>
        public static string Cache_DbCache_ConnectionFailedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCache_ConnectionFailed, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Object Expired! Cached On {0}.
        /// </summary>
        public static string Cache_DbCache_ExpirationFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCache_Expiration, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Fetch object from db: {0}.
        /// </summary>
        public static string Cache_DbCache_Fetch_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCache_Fetch_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Object {0} was automatically removed from cache because entity record was deleted from db.
        /// </summary>
        public static string Cache_DbCache_RemoveObjectEventFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCache_RemoveObjectEvent, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Setting key {0} to new value.
        /// </summary>
        public static string Cache_DbCache_SetValueFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCache_SetValue, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DbCache: Remove object from cache: {0}.
        /// </summary>
        public static string Cache_DbCached_RemoveObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_DbCached_RemoveObject, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Method &apos;{0}&apos; implementation is missing or not complete.
        /// </summary>
        public static string Cache_External_NotImplementedExceptionFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_External_NotImplementedException, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Fetch object from local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Fetch_Local_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Fetch_Local_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Fetch object from MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Fetch_MemCached_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Fetch_MemCached_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Found object in local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Found_Local_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Found_Local_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Found object in MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Found_MemCached_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Found_MemCached_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Remove object from local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Remove_Local_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Remove_Local_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Remove object from MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Remove_MemCached_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Remove_MemCached_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Store object in local cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Store_Local_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Store_Local_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Store object in MemCached cache: {0}.
        /// </summary>
        public static string Cache_HybridCache_Store_MemCached_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCache_Store_MemCached_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching with expiration time enabled, distributed cache disabled, provider [{0}], operation [Put].
        /// </summary>
        public static string Cache_HybridCachePutTimeFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_HybridCachePutTime, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item &apos;{0}&apos; is already cached.
        /// </summary>
        public static string Cache_ItemAlreadyCachedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemAlreadyCached, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cached item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemCachedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemCached, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching item with key &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemCachingFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemCaching, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clearing item for key &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemClearingFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemClearing, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item found in cache: &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemFoundFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemFound, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item &apos;{0}&apos; inserted to cache.
        /// </summary>
        public static string Cache_ItemInsertedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemInserted, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Inserting item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemInsertingFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemInserting, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INVALIDATE! cached item &apos;{0}&apos; after {1} ms.
        /// </summary>
        public static string Cache_ItemInvalidatingFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_ItemInvalidating, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to INVALIDATE! cached metadata &apos;{0}&apos; after {1} ms.
        /// </summary>
        public static string Cache_ItemInvalidating2Format(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_ItemInvalidating2, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Locking item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemLockedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemLocked, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Looking up &apos;{0}&apos; in cache.
        /// </summary>
        public static string Cache_ItemLookupFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemLookup, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cache item &apos;{0}&apos; not found.
        /// </summary>
        public static string Cache_ItemNotFoundFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemNotFound, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Releasing lock on item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemReleasingFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemReleasing, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Removing item &apos;{0}&apos; from cache.
        /// </summary>
        public static string Cache_ItemRemovingFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemRemoving, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item &apos;{0}&apos; updated.
        /// </summary>
        public static string Cache_ItemUpdatedFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemUpdated, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Updating item &apos;{0}&apos;.
        /// </summary>
        public static string Cache_ItemUpdatingFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ItemUpdating, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Add MemCached server configuration [{0}]!.
        /// </summary>
        public static string Cache_MemCached_AddConfigurationFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_AddConfiguration, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Adding new cache region &quot;{0}&quot; with cacheTimeout {1} seconds!.
        /// </summary>
        public static string Cache_MemCached_BuildCacheFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_MemCached_BuildCache, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unable to save {0} to MemCachedCacheStore: {1}.
        /// </summary>
        public static string Cache_MemCached_CannotSaveFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_MemCached_CannotSave, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Compression enabled [{0}]!.
        /// </summary>
        public static string Cache_MemCached_Compression_EnabledFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Compression_Enabled, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Object Expired! Cached On {0}.
        /// </summary>
        public static string Cache_MemCached_ExpirationFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Expiration, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Failover enabled, reset time has been set to [{0}] seconds.
        /// </summary>
        public static string Cache_MemCached_FailoverFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Failover, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Fetch object from MemcachedCache: {0}.
        /// </summary>
        public static string Cache_MemCached_Fetch_ObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Fetch_Object, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Initial connections active [{0}].
        /// </summary>
        public static string Cache_MemCached_Initial_ConnectionsFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Initial_Connections, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Sleep time between maintenance of pool is set to [{0}].
        /// </summary>
        public static string Cache_MemCached_Maintenance_SleepFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Maintenance_Sleep, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Maximum active busy connections are [{0}].
        /// </summary>
        public static string Cache_MemCached_Max_BusyFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Max_Busy, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Maximum active connections are [{0}].
        /// </summary>
        public static string Cache_MemCached_Max_ConnectionsFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Max_Connections, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Maximum idle socket is [{0}].
        /// </summary>
        public static string Cache_MemCached_Max_IdleFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Max_Idle, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Sockets to create on start [{0}].
        /// </summary>
        public static string Cache_MemCached_Min_ConnectionsFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Min_Connections, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Nagle&apos;s algorithm on TCP sockets was [{0}].
        /// </summary>
        public static string Cache_MemCached_NagleFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Nagle, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Remove object from MemCachedCache: {0}.
        /// </summary>
        public static string Cache_MemCached_RemoveObjectFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_RemoveObject, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Setting key {0} to new value.
        /// </summary>
        public static string Cache_MemCached_SetValueFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_SetValue, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Socket connection timeout [{0}].
        /// </summary>
        public static string Cache_MemCached_Socket_Connection_TimeoutFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Socket_Connection_Timeout, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MemCached: Socket read timeout [{0}].
        /// </summary>
        public static string Cache_MemCached_Socket_TimeoutFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_MemCached_Socket_Timeout, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object time out greater than one hour will not be cached. Time out: {0} seconds.
        /// </summary>
        public static string Cache_ShortExpirationTimeoutFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_ShortExpirationTimeout, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;Caching runtime - {1}&apos; said {0}.
        /// </summary>
        public static string Cache_UnhandledExceptionFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Cache_UnhandledException, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Caching runtime error:
        ///{0}.
        ///This is caching version {1} sending from {2}.
        /// </summary>
        public static string Cache_UnhandledExceptionFullFormat(object arg0, object arg1, object arg2) {
            return string.Format(_resourceCulture, Cache_UnhandledExceptionFull, arg0, arg1, arg2);
        }

        /// <summary>
        ///   Looks up a localized string similar to HybridCache: Update read only item {0} error!.
        /// </summary>
        public static string Cache_UpdateReadOnlyItemErrorFormat(object arg0) {
            return string.Format(_resourceCulture, Cache_UpdateReadOnlyItemError, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to must be greater than zero.
        /// </summary>
        public static string Util_DurationShouldBeLongerThenZeroFormat(object arg0) {
            return string.Format(_resourceCulture, Util_DurationShouldBeLongerThenZero, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid format.
        /// </summary>
        public static string Util_InvalidGuidFormatFormat(object arg0) {
            return string.Format(_resourceCulture, Util_InvalidGuidFormat, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to cannot be null.
        /// </summary>
        public static string Util_ParameterCannotBeNullFormat(object arg0) {
            return string.Format(_resourceCulture, Util_ParameterCannotBeNull, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to length should be less then {1}.
        /// </summary>
        public static string Util_ParameterLengthShouldBeLessFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Util_ParameterLengthShouldBeLess, arg0, arg1);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to must not be &apos;0&apos;.
        /// </summary>
        public static string Util_ParameterShouldNotBeZeroFormat(object arg0) {
            return string.Format(_resourceCulture, Util_ParameterShouldNotBeZero, arg0);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The value &apos;{0}&apos; must be greater then &apos;{1}&apos;.
        /// </summary>
        public static string Util_ValueMustBeGreaterThanValueFormat(object arg0, object arg1) {
            return string.Format(_resourceCulture, Util_ValueMustBeGreaterThanValue, arg0, arg1);
        }

        public class ResourceNames
        {
            public const string Cache_Clear = "Cache_Clear";
            public const string Cache_ConcurrencyStrategyIsNotSupported = "Cache_ConcurrencyStrategyIsNotSupported";
            public const string Cache_CreateCacheConcurrentStrategy = "Cache_CreateCacheConcurrentStrategy";
            public const string Cache_DbCache_AdapterNull = "Cache_DbCache_AdapterNull";
            public const string Cache_DbCache_AdapterTypeNotSupported = "Cache_DbCache_AdapterTypeNotSupported";
            public const string Cache_DbCache_BuildCache = "Cache_DbCache_BuildCache";
            public const string Cache_DbCache_CannotSave = "Cache_DbCache_CannotSave";
            public const string Cache_DbCache_ConnectionFailed = "Cache_DbCache_ConnectionFailed";
            public const string Cache_DbCache_ConnectionNull = "Cache_DbCache_ConnectionNull";
            public const string Cache_DbCache_Expiration = "Cache_DbCache_Expiration";
            public const string Cache_DbCache_Fetch_Object = "Cache_DbCache_Fetch_Object";
            public const string Cache_DbCache_NullKey = "Cache_DbCache_NullKey";
            public const string Cache_DbCache_NullValue = "Cache_DbCache_NullValue";
            public const string Cache_DbCache_RemoveObjectEvent = "Cache_DbCache_RemoveObjectEvent";
            public const string Cache_DbCache_SetValue = "Cache_DbCache_SetValue";
            public const string Cache_DbCached_RemoveObject = "Cache_DbCached_RemoveObject";
            public const string Cache_External_NotImplementedException = "Cache_External_NotImplementedException";
            public const string Cache_GeneralException = "Cache_GeneralException";
            public const string Cache_HybridCache_Fetch_Local_Object = "Cache_HybridCache_Fetch_Local_Object";
            public const string Cache_HybridCache_Fetch_MemCached_Object = "Cache_HybridCache_Fetch_MemCached_Object";
            public const string Cache_HybridCache_Found_Local_Object = "Cache_HybridCache_Found_Local_Object";
            public const string Cache_HybridCache_Found_MemCached_Object = "Cache_HybridCache_Found_MemCached_Object";
            public const string Cache_HybridCache_ProviderInitialized = "Cache_HybridCache_ProviderInitialized";
            public const string Cache_HybridCache_ProviderStarted = "Cache_HybridCache_ProviderStarted";
            public const string Cache_HybridCache_ProviderStopped = "Cache_HybridCache_ProviderStopped";
            public const string Cache_HybridCache_Remove_Local_Object = "Cache_HybridCache_Remove_Local_Object";
            public const string Cache_HybridCache_Remove_MemCached_Object = "Cache_HybridCache_Remove_MemCached_Object";
            public const string Cache_HybridCache_Store_Local_Object = "Cache_HybridCache_Store_Local_Object";
            public const string Cache_HybridCache_Store_MemCached_Object = "Cache_HybridCache_Store_MemCached_Object";
            public const string Cache_HybridCachePutTime = "Cache_HybridCachePutTime";
            public const string Cache_ItemAlreadyCached = "Cache_ItemAlreadyCached";
            public const string Cache_ItemCached = "Cache_ItemCached";
            public const string Cache_ItemCaching = "Cache_ItemCaching";
            public const string Cache_ItemClearing = "Cache_ItemClearing";
            public const string Cache_ItemFound = "Cache_ItemFound";
            public const string Cache_ItemInserted = "Cache_ItemInserted";
            public const string Cache_ItemInserting = "Cache_ItemInserting";
            public const string Cache_ItemInvalidating = "Cache_ItemInvalidating";
            public const string Cache_ItemInvalidating2 = "Cache_ItemInvalidating2";
            public const string Cache_ItemLocked = "Cache_ItemLocked";
            public const string Cache_ItemLookup = "Cache_ItemLookup";
            public const string Cache_ItemNotFound = "Cache_ItemNotFound";
            public const string Cache_ItemReleasing = "Cache_ItemReleasing";
            public const string Cache_ItemRemoving = "Cache_ItemRemoving";
            public const string Cache_ItemUpdated = "Cache_ItemUpdated";
            public const string Cache_ItemUpdating = "Cache_ItemUpdating";
            public const string Cache_MemCached_AddConfiguration = "Cache_MemCached_AddConfiguration";
            public const string Cache_MemCached_BuildCache = "Cache_MemCached_BuildCache";
            public const string Cache_MemCached_CannotSave = "Cache_MemCached_CannotSave";
            public const string Cache_MemCached_Compression_Enabled = "Cache_MemCached_Compression_Enabled";
            public const string Cache_MemCached_Expiration = "Cache_MemCached_Expiration";
            public const string Cache_MemCached_Failover = "Cache_MemCached_Failover";
            public const string Cache_MemCached_Fetch_Object = "Cache_MemCached_Fetch_Object";
            public const string Cache_MemCached_Initial_Connections = "Cache_MemCached_Initial_Connections";
            public const string Cache_MemCached_InvalidConfiguration = "Cache_MemCached_InvalidConfiguration";
            public const string Cache_MemCached_InvalidPort = "Cache_MemCached_InvalidPort";
            public const string Cache_MemCached_Maintenance_Sleep = "Cache_MemCached_Maintenance_Sleep";
            public const string Cache_MemCached_Max_Busy = "Cache_MemCached_Max_Busy";
            public const string Cache_MemCached_Max_Connections = "Cache_MemCached_Max_Connections";
            public const string Cache_MemCached_Max_Idle = "Cache_MemCached_Max_Idle";
            public const string Cache_MemCached_Min_Connections = "Cache_MemCached_Min_Connections";
            public const string Cache_MemCached_Nagle = "Cache_MemCached_Nagle";
            public const string Cache_MemCached_NullKey = "Cache_MemCached_NullKey";
            public const string Cache_MemCached_NullValue = "Cache_MemCached_NullValue";
            public const string Cache_MemCached_RemoveObject = "Cache_MemCached_RemoveObject";
            public const string Cache_MemCached_SetValue = "Cache_MemCached_SetValue";
            public const string Cache_MemCached_Socket_Connection_Timeout = "Cache_MemCached_Socket_Connection_Timeout";
            public const string Cache_MemCached_Socket_Timeout = "Cache_MemCached_Socket_Timeout";
            public const string Cache_MinimalPutsNotSupported = "Cache_MinimalPutsNotSupported";
            public const string Cache_QueueCacheMaxCapacity = "Cache_QueueCacheMaxCapacity";
            public const string Cache_ShortExpirationTimeout = "Cache_ShortExpirationTimeout";
            public const string Cache_UnableToDestroy = "Cache_UnableToDestroy";
            public const string Cache_UnhandledException = "Cache_UnhandledException";
            public const string Cache_UnhandledExceptionFull = "Cache_UnhandledExceptionFull";
            public const string Cache_UpdateReadOnlyItemError = "Cache_UpdateReadOnlyItemError";
            public const string Util_DurationShouldBeLongerThenZero = "Util_DurationShouldBeLongerThenZero";
            public const string Util_InvalidGuidFormat = "Util_InvalidGuidFormat";
            public const string Util_ParameterCannotBeNull = "Util_ParameterCannotBeNull";
            public const string Util_ParameterLengthShouldBeLess = "Util_ParameterLengthShouldBeLess";
            public const string Util_ParameterShouldNotBeZero = "Util_ParameterShouldNotBeZero";
            public const string Util_ValueMustBeGreaterThanValue = "Util_ValueMustBeGreaterThanValue";
        }

            }
}
