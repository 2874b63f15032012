/*
 * Asks for an Active Directory synchronisation by publishing an "adSync" message through the
 * messaging service. The public method checks the token and the domain. SendMessage then looks up
 * the tenant's system domain in the tenant registry, wraps the token string and domain in an
 * ADSyncMessageRequest, serializes that to XML as the message body, and sends it to the system
 * domain. The tenant registry and messaging services are created from the stored providers and
 * configuration adapter on each send rather than kept between calls.
 */
using System;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Messaging.Common.Domain;
using TELRARA.Messaging.Common.Services;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Service.Common.Messages;
using TELRARA.TenantRegistry.Common.Services;
using Common.Logging;

namespace TELRARA.Security.Adapters.Messaging
{
    internal class MessagingAdapter : IMessagingAdapter
    {
        #region private members
        private static readonly ILog logger = LogManager.GetLogger(typeof (MessagingAdapter));
        #endregion
        
        #region internal properties
        internal IMessagingServiceProvider MessagingServiceProvider { get; set; }
        internal IConfigurationAdapter ConfigurationAdapter { get; set; }
        internal ITenantRegistryServiceProvider TenantRegistryServiceProvider { get; set; }
        #endregion

        #region constructors
        /// <summary>
        /// All three dependencies are required because SendMessage uses every one of them. Without
        /// these checks, a null would only fail later, at send time.
        /// </summary>
        public MessagingAdapter(IMessagingServiceProvider messagingServiceProvider, IConfigurationAdapter configurationAdapter, ITenantRegistryServiceProvider tenantRegistryServiceProvider)
        {
            ValidationHelper.ValidateNotNullObject(messagingServiceProvider, "messagingServiceProvider");
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            ValidationHelper.ValidateNotNullObject(tenantRegistryServiceProvider, "tenantRegistryServiceProvider");

            MessagingServiceProvider = messagingServiceProvider;
            ConfigurationAdapter = configurationAdapter;
            TenantRegistryServiceProvider = tenantRegistryServiceProvider;
        }
        #endregion

        #region public methods
        public void SendSyncronizeActiveDirectory(SecurityToken token, string domain)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            // A fresh GUID string is used as the message id, so two sync requests for the same
            // domain are still distinct messages.
            SendMessage(token, Guid.NewGuid().ToString(), "adSync", domain);
        }
        #endregion

        #region protected methods
        protected void SendMessage(SecurityToken token, string messageId, string eventName, string domain)
        {
            // The registry service is needed before the message can be addressed, because the
            // destination domain depends on the token's tenant.
            ITenantRegistryService tenantRegistryService = TenantRegistryServiceProvider.Create(ConfigurationAdapter);

            // The token travels as its string form inside the payload, so the receiver gets the
            // caller's identity along with the domain to synchronise.
            ADSyncMessageRequest request = new ADSyncMessageRequest
                                               {
                                                   Token = token.GetSecurityTokenAsString(),
                                                   Domain = domain,
                                                   EnvironmentCode = string.Empty
                                               };

            var systemDomain = tenantRegistryService.GetSystemDomain(token.Tenant);

            // systemDomain is used both as the request's Domain and as the send target. The
            // payload is the XML text of the ADSyncMessageRequest built above.
            SendMessageRequest sendMessageRequest = new SendMessageRequest
                                                        {
                                                            Domain = systemDomain,
                                                            MessageId = messageId,
                                                            MessageType = eventName,
                                                            MessageData = SerializationHelper.GetObjectXmlSerializationText(request)
                                                        };
            IMessagingService service = MessagingServiceProvider.CreateMessagingService(ConfigurationAdapter);
            service.SendMessage(systemDomain, sendMessageRequest);
        }

        #endregion
    }
}
