using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when session token has been rejected for any reason. 
    /// For example token has been expired, or has been revoked by the issuer, etc.                          
    /// </summary>
    public class InvalidTokenException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="innerException">The inner exception.</param>
        public InvalidTokenException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
