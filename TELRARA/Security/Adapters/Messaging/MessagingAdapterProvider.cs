/*
 * Creates MessagingAdapter instances. Each one gets the shared messaging and tenant registry
 * service providers held here, plus the configuration adapter supplied on that call.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Messaging.Common.Services;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.TenantRegistry.Common.Services;

namespace TELRARA.Security.Adapters.Messaging
{
    public class MessagingAdapterProvider : IMessagingAdapterProvider
    {
        #region internal members
        /// <summary>
        /// Both providers are set once by the constructor after its null checks and are handed to
        /// every adapter this class creates.
        /// </summary>
        internal IMessagingServiceProvider MessagingServiceProvider { get; set; }
        internal ITenantRegistryServiceProvider TenantRegistryServiceProvider { get; set; }
        #endregion

        #region constructors
        public MessagingAdapterProvider(IMessagingServiceProvider messagingServiceProvider, ITenantRegistryServiceProvider tenantRegistryServiceProvider)
        {
            ValidationHelper.ValidateNotNullObject(messagingServiceProvider, "messagingServiceProvider");
            ValidationHelper.ValidateNotNullObject(tenantRegistryServiceProvider, "tenantRegistryServiceProvider");

            MessagingServiceProvider = messagingServiceProvider;
            TenantRegistryServiceProvider = tenantRegistryServiceProvider;
        }
        #endregion

        #region public methods
        /// <summary>
        /// The configuration adapter is not checked here; a null one is caught by the null check in
        /// the MessagingAdapter constructor. Returning the interface lets callers outside the
        /// assembly use the internal MessagingAdapter type.
        /// </summary>
        public IMessagingAdapter CreateMessagingAdapter(IConfigurationAdapter configurationAdapter)
        {
            return new MessagingAdapter(MessagingServiceProvider, configurationAdapter, TenantRegistryServiceProvider);
        }
        #endregion
    }
}
