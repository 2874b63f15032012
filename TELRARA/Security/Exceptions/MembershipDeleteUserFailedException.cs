using System;

namespace TELRARA.Security.Exceptions
{
    /// <summary>
    /// Exception thrown when Delete user operation of Membership API fails.
    /// </summary>
    public class MembershipDeleteUserFailedException : Exception
    {        
        /// <summary>
        /// Initializes a new instance of <see cref="MembershipDeleteUserFailedException"/> class.
        /// </summary>
        public MembershipDeleteUserFailedException(string message) : base(message)
        {           
        }        
    }
}
