using System;

namespace TELRARA.Framework.Email.Domain
{
    /// <summary>
    /// The mail server a message is sent through.
    /// </summary>
    [Serializable]
    public class SendEmailConfiguration
    {
        /// <summary>
        /// Required by SmtpEmailService, which validates it as a non-empty string.
        /// </summary>
        public string SmtpHost { get; set; }

        public int SmtpPort { get; set; }

        public string SmtpUsername { get; set; }

        /// <summary>
        /// Only used when SmtpUsername is not empty.
        /// </summary>
        public string SmtpPassword { get; set; }

        public bool UseSSL { get; set; }
    }
}
