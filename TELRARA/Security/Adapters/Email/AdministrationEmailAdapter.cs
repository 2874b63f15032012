/*
 * Sends an administration email by copying the SMTP settings from an
 * AdministrationEmailServerConfiguration into a new SendEmailConfiguration. It then hands that
 * configuration and the message to the email service that was given to the constructor. SendMail
 * checks the message itself, and the configuration is checked inside GetSendEmailConfiguration.
 */
using TELRARA.Framework.Email.Domain;
using TELRARA.Framework.Email.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Adapters.Email
{
    public class AdministrationEmailAdapter : IAdministrationEmailAdapter
    {
        #region protected members
        /// <summary>
        /// Set once by the constructor after its null check, so SendMail can rely on it being
        /// present.
        /// </summary>
        protected IEmailService EmailService { get; set; }
        #endregion

        #region constructors
        public AdministrationEmailAdapter(IEmailService emailService)
        {
            ValidationHelper.ValidateNotNullObject(emailService, "emailService");
            EmailService = emailService;
        }
        #endregion

        #region public methods
        /// <summary>
        /// The message is checked before the configuration, so a call with both null reports the
        /// message. The configuration's null check happens inside GetSendEmailConfiguration.
        /// </summary>
        public void SendMail(AdministrationEmailServerConfiguration configuration, TELRARA.Framework.Email.Domain.Email message)
        {
            ValidationHelper.ValidateNotNullObject(message, "message");

            IEmailService emailService = GetEmailSevice();
            SendEmailConfiguration sendConfiguration = GetSendEmailConfiguration(configuration);

            EmailService.SendEmail(sendConfiguration, message);
        }
        #endregion

        #region protected methods
        /// <summary>
        /// Copies the five SMTP fields one to one into a fresh SendEmailConfiguration, so each send
        /// gets its own object. It is protected virtual, so a subclass can change how the settings
        /// are mapped.
        /// </summary>
        protected virtual SendEmailConfiguration GetSendEmailConfiguration(AdministrationEmailServerConfiguration configuration)
        {
            ValidationHelper.ValidateNotNullObject(configuration, "configuration");

            SendEmailConfiguration emailConfiguration = new SendEmailConfiguration();
            emailConfiguration.SmtpHost = configuration.SmtpHost;
            emailConfiguration.SmtpPort = configuration.SmtpPort;
            emailConfiguration.SmtpPassword = configuration.SmtpPassword;
            emailConfiguration.SmtpUsername = configuration.SmtpUsername;
            emailConfiguration.UseSSL = configuration.UseSSL;

            return emailConfiguration;
        }

        protected virtual IEmailService GetEmailSevice()
        {
            return EmailService;
        }
        #endregion
    }
}
