/*
 * Sends mail through an SMTP server given with each call. The provider ignores its configuration
 * adapter and returns a new service each time. The service checks its inputs, builds a MailMessage
 * and an SmtpClient from the message and server settings, then sends synchronously and disposes
 * both.
 */
using System.Net;
using System.Net.Mail;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Email
{
    using TELRARA.Framework.Email.Domain;
    using TELRARA.Framework.Email.Interfaces;

    /// <summary>
    /// Creates email services that send through an SMTP server.
    /// </summary>
    public class SmtpEmailServiceProvider : IEmailServiceProvider
    {
        public IEmailService Create(IConfigurationAdapter configurationAdapter)
        {
            return new SmtpEmailService();
        }
    }

    /// <summary>
    /// Sends mail messages with <see cref="SmtpClient"/> to the server of the given configuration.
    /// </summary>
    public class SmtpEmailService : IEmailService
    {
        public void SendEmail(SendEmailConfiguration configuration, Email message)
        {
            ValidationHelper.ValidateNotNullObject(configuration, "configuration");
            ValidationHelper.ValidateNotNullObject(message, "message");
            ValidationHelper.ValidateNotNullString(configuration.SmtpHost, "SmtpHost");
            ValidationHelper.ValidateNotNullString(message.From, "From");
            // To may hold several addresses separated by commas, which the MailMessage string
            // constructor accepts.
            ValidationHelper.ValidateNotNullString(message.To, "To");

            using (var mail = new MailMessage(message.From, message.To, message.Subject, message.Body))
            using (var client = new SmtpClient(configuration.SmtpHost, configuration.SmtpPort))
            {
                client.EnableSsl = configuration.UseSSL;
                // Credentials are set only when a user name is given.
                if (!string.IsNullOrEmpty(configuration.SmtpUsername))
                {
                    client.Credentials = new NetworkCredential(configuration.SmtpUsername, configuration.SmtpPassword);
                }

                // Send blocks until the server takes the message and throws an SmtpException when
                // sending fails.
                client.Send(mail);
            }
        }
    }
}
