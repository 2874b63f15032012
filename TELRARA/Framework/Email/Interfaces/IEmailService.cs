using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.Framework.Email.Interfaces
{
    using TELRARA.Framework.Email.Domain;

    /// <summary>
    /// Sends mail messages.
    /// </summary>
    public interface IEmailService
    {
        /// <summary>
        /// Configuration and message are both required, as are the host, From and To.
        /// </summary>
        void SendEmail(SendEmailConfiguration configuration, Email message);
    }

    /// <summary>
    /// Creates email services.
    /// </summary>
    public interface IEmailServiceProvider
    {
        /// <summary>
        /// The configuration adapter may be ignored, as SmtpEmailServiceProvider does.
        /// </summary>
        IEmailService Create(IConfigurationAdapter configurationAdapter);
    }
}
