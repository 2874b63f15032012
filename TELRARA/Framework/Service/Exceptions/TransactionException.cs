using System;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when the transaction does not pass roll back or commit stage.
    /// </summary>
    public class TransactionException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public TransactionException(string message)
            : base (message)
        {
        }
    }
}
