using System;

namespace TELRARA.Framework.Email.Domain
{
    /// <summary>
    /// A mail message.
    /// </summary>
    [Serializable]
    public class Email
    {
        /// <summary>
        /// The sender address.
        /// </summary>
        public string From { get; set; }

        /// <summary>
        /// The recipient addresses, separated by commas.
        /// </summary>
        public string To { get; set; }

        /// <summary>
        /// Passed straight to MailMessage without validation.
        /// </summary>
        public string Subject { get; set; }

        public string Body { get; set; }
    }
}
