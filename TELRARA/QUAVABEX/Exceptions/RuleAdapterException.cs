using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signalling errors in the rule message
    /// </summary>
    public class RuleAdapterException : Exception
    {
        /// <summary>
        /// Constructor with message and inner exception
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        public RuleAdapterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
