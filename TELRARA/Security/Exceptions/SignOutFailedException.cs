using System;

namespace TELRARA.Security.Exceptions
{
    /// <summary>
    /// Exception thrown when SignOut fails.
    /// </summary>
    public class SignOutFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="SignOutFailedException"/> class.
        /// </summary>
        public SignOutFailedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of <see cref="SignOutFailedException"/> class.
        /// </summary>
        public SignOutFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
