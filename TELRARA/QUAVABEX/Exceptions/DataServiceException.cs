using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in the data service.
    /// </summary>
    public class DataServiceException : Exception
    {
        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="message">The message.</param>
        public DataServiceException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor with message and inner exception
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public DataServiceException(string message, Exception innerException)
            : base(message, innerException)
        { 
        }
    }
}
