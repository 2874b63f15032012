using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in the command adapter layer
    /// </summary>
    public class CommandAdapterException : Exception
    {
        /// <summary>
        /// Default constructor
        /// </summary>
        public CommandAdapterException()
            : base()
        {
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message">Exception message</param>
        public CommandAdapterException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor with message and inner exception
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        public CommandAdapterException(string message, Exception innerException)
            : base(message, innerException)
        { 
        }
    }
}
