/*
 * Builds an AdministrationEmailAdapter for a given configuration by asking the stored email
 * service provider for an IEmailService and wrapping it in a new adapter.
 */
using TELRARA.Framework.Email.Interfaces;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.Email
{
    public class AdministrationEmailAdapterProvider : IAdministrationEmailAdapterProvider
    {
        #region internal members
        internal IEmailServiceProvider EmailServiceProvider { get; set; }
        #endregion

        #region constructors
        public AdministrationEmailAdapterProvider(IEmailServiceProvider emailServiceProvider)
        {
            ValidationHelper.ValidateNotNullObject(emailServiceProvider, "emailServiceProvider");

            EmailServiceProvider = emailServiceProvider;
        }
        #endregion

        #region public methods
        /// <summary>
        /// A new email service and a new adapter are created on every call. configurationAdapter is
        /// passed straight to the service provider without a check here, while a null service from
        /// the provider is caught by the adapter constructor's check.
        /// </summary>
        public IAdministrationEmailAdapter CreateAdministrationEmailAdapter(IConfigurationAdapter configurationAdapter)
        {
            IEmailService emailService = EmailServiceProvider.Create(configurationAdapter);
            return new AdministrationEmailAdapter(emailService);
        }
        #endregion
    }
}
