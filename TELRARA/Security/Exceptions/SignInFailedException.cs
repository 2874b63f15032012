using System;

namespace TELRARA.Security.Exceptions
{
    /// <summary>
    /// Exception thrown when SignIn fails.
    /// </summary>
    public class SignInFailedException : Exception
    {
        /// <summary>
        /// Initializes a new instance of <see cref="SignInFailedException"/> class.
        /// </summary>
        public SignInFailedException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
