using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a node URL contains invalid segments.
    /// </summary>
    public class MalformedUrlException : Exception
    {
        /// <summary>
        /// Node Url.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="url">Node Url.</param>
        public MalformedUrlException(string url)
            : base(FormatMessage(url))
        {
            // The raw url is kept so handlers need not parse it from the message.
            this.Url = url;
        }

        /// <summary>
        /// Formats exception message.
        /// </summary>
        /// <param name="url">Node Url.</param>
        /// <returns>Exception message.</returns>
        private static string FormatMessage(string url)
        {
            // A null url formats as empty quotes.
            return string.Format("Malformed url '{0}'", url);
        }
    }
}
