using System;

namespace TELRARA.Security.Exceptions
{
    /// <summary>
    /// Exception thrown when Add user operation of Membership API fails.
    /// </summary>
    public class MembershipCreateUserFailedException : Exception
    {        
        /// <summary>
        /// Initializes a new instance of <see cref="MembershipCreateUserFailedException"/> class.
        /// </summary>
        public MembershipCreateUserFailedException(string message) : base(message)
        {           
        }        
    }
}
