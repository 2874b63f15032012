using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a node structure is not valid, e.g. a node has neither root nor non-root attributes.
    /// </summary>
    public class InvalidNodeStructureException : Exception
    {
        /// <summary>
        /// Node Name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Node Url.
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Node Name.</param>
        /// <param name="url">Node Url.</param>
        public InvalidNodeStructureException(string name, string url)
            : base(FormatMessage(name, url))
        {
            // Both values are kept raw so handlers need not parse them from the message.
            Name = name;
            Url = url;
        }

        /// <summary>
        /// Formats exception message.
        /// </summary>
        /// <param name="name">Node Name.</param>
        /// <param name="url">Node Url.</param>
        /// <returns>Exception message.</returns>
        private static string FormatMessage(string name, string url)
        {
            // A null name or url formats as an empty string inside the quotes.
            return string.Format("Invalid node structure. Node '{0}' with url '{1}' can't be determined as root or non-root element.", name, url);
        }
    }
}
