using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when updating a node fails.
    /// </summary>
    public class UpdateNodeException : Exception
    {
        /// <summary>
        /// Node domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Node URL.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domain">Node domain.</param>
        /// <param name="url">Node URL.</param>
        public UpdateNodeException(string domain, string url)
            : base(FormatMessage(domain, url, null))
        {
            Domain = domain;
            Url = url;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domain">Node domain.</param>
        /// <param name="url">Node URL.</param>
        /// <param name="e">Inner exception.</param>
        public UpdateNodeException(string domain, string url, Exception e)
            : base(FormatMessage(domain, url, e.ToString()), e)
        {
            Domain = domain;
            Url = url;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domain">Node domain.</param>
        /// <param name="url">Node URL.</param>
        /// <param name="message">Enhanced message.</param>
        public UpdateNodeException(string domain, string url, string message)
            : base(FormatMessage(domain, url, message))
        {
            Domain = domain;
            Url = url;
        }

        /// <summary>
        /// Formats exception message.
        /// </summary>
        /// <param name="domain">Node domain.</param>
        /// <param name="url">Node URL.</param>
        /// <param name="message">Enhanced message.</param>
        /// <returns>Exception message.</returns>
        private static string FormatMessage(string domain, string url, string message)
        {
            // A null message becomes empty, so the text ends in a trailing space. For example, url
            // "a/b" and domain "d" give "Unable to update node 'a/b', domain: 'd'. ".
            return string.Format(@"Unable to update node '{0}', domain: '{1}'. {2}", url, domain, message ?? "");
        }
    }
}
