using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a node already exists in specified domain.
    /// </summary>
    public class NodeAlreadyExistsException : Exception
    {
        /// <summary>
        /// Node domain.
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Node Url.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="domain">Node domain.</param>
        /// <param name="url">Node Url.</param>
        public NodeAlreadyExistsException(string domain, string url)
            : base(FormatMessage(domain, url))
        {
            // The values are kept raw so handlers need not parse them from the message.
            this.Domain = domain;
            this.Url = url;
        }

        /// <summary>
        /// Formats exception message.
        /// </summary>
        /// <param name="domain">Node domain.</param>
        /// <param name="url">Node Url.</param>
        /// <returns>Exception message.</returns>
        private static string FormatMessage(string domain, string url)
        {
            // The url is {0} and the domain is {1}, the reverse of the parameter order. Keep the
            // arguments aligned when editing.
            return string.Format("Node '{0}' already exists in domain '{1}'", url, domain);
        }
    }
}
