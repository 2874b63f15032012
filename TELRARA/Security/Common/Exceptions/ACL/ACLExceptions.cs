using System;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Exceptions.ACL
{
    /// <summary>
    /// Thrown when the ACL entry is not found in the domain.
    /// </summary>
    public class ACLNotFoundException : Exception
    {
        /// <summary>
        /// acl must not be null, since the base call reads its fields. {0} is the domain, and
        /// subject, object and permission fill {1} to {3}.
        /// </summary>
        public ACLNotFoundException(string domain, ACLInfo acl)
            : base(String.Format("ACL entry of access subject '{1}', access object '{2}', permission '{3}' was not found in domain '{0}'", domain, acl.AccessSubject, acl.AccessObject, acl.Permission))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one ACL entry is found in the domain.
    /// </summary>
    public class AmbiguousACLFoundException : Exception
    {
        /// <summary>
        /// The same null rule for acl applies as in ACLNotFoundException.
        /// </summary>
        public AmbiguousACLFoundException(string domain, ACLInfo acl)
            : base(String.Format("Ambiguous ACL entry of access subject '{1}', access object '{2}', permission '{3}' was found in domain '{0}'", domain, acl.AccessSubject, acl.AccessObject, acl.Permission))
        {
        }
    }

    /// <summary>
    /// Thrown when updating an ACL entry fails in the database.
    /// </summary>
    public class UpdateACLException : Exception
    {
        /// <summary>
        /// The code is appended to the message: ("Update failed", 5) gives "Update failed (error
        /// code 5)".
        /// </summary>
        public UpdateACLException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Kept separately so callers can branch on the code without parsing the message.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when deleting an ACL entry fails in the database.
    /// </summary>
    public class DeleteACLException : Exception
    {
        /// <summary>
        /// Same format as UpdateACLException: the message, then the code in parentheses.
        /// </summary>
        public DeleteACLException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }
}
