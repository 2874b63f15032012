using System;


namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// IO Adapter Exception
    /// </summary>
    public class IOAdapterException : Exception
    {
        /// <summary>
        /// Creates new instance of <seealso cref="IOAdapterException"/> class
        /// </summary>        
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Inner exception</param>
        public IOAdapterException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
