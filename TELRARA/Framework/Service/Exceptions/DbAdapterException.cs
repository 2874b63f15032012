using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// DbAdapter Exception.
    /// </summary>
    public class DbAdapterException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerException">An inner exception.</param>
        public DbAdapterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
