using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when a node name is not a valid URI path segment.
    /// </summary>
    public class InvalidNameException : Exception
    {
        /// <summary>
        /// Node name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Node name.</param>
        public InvalidNameException(string name)
            : base(FormatMessage(name))
        {
            // The raw name is kept so handlers need not parse it from the message.
            Name = name;
        }

        /// <summary>
        /// Formats exception message.
        /// </summary>
        /// <param name="name">Node name.</param>
        /// <returns>Exception message.</returns>
        private static string FormatMessage(string name)
        {
            // The name is quoted so that empty or whitespace names stay visible. A null name
            // formats as empty quotes.
            return string.Format("Invalid name: '{0}'", name);
        }
    }
}
