namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The SMTP server the administration mails are sent through.
    /// </summary>
    public class AdministrationEmailServerConfiguration
    {
        public string SmtpHost { get; set; }

        public int SmtpPort { get; set; }

        public string SmtpUsername { get; set; }

        public string SmtpPassword { get; set; }

        /// <summary>
        /// Choose the port to match, since SSL and plain SMTP usually listen on different ports.
        /// </summary>
        public bool UseSSL { get; set; }
    }
}
