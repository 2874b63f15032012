using System;

namespace TELRARA.Security.Common.Exceptions.AccessObject
{
    /// <summary>
    /// Thrown when the access object is not found in the domain.
    /// </summary>
    public class AccessObjectNotFoundException : Exception
    {
        /// <summary>
        /// The argument order is domain then code, though the message names the code first.
        /// </summary>
        public AccessObjectNotFoundException(string domain, string code)
            : base(String.Format("Access object '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one access object is found for the code in the domain.
    /// </summary>
    public class AmbiguousAccessObjectFoundException : Exception
    {
        public AmbiguousAccessObjectFoundException(string domain, string code)
            : base(String.Format("Ambiguous access object '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the access object already exists in the domain.
    /// </summary>
    public class AccessObjectAlreadyExistsException : Exception
    {
        /// <summary>
        /// Same domain-then-code order; swapping them still compiles but yields a misleading
        /// message.
        /// </summary>
        public AccessObjectAlreadyExistsException(string domain, string code)
            : base(String.Format("Access object '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating an access object fails in the database.
    /// </summary>
    public class CreateAccessObjectException : Exception
    {
        /// <summary>
        /// Message and code combine: ("Insert failed", -1) becomes "Insert failed (error code -1)".
        /// </summary>
        public CreateAccessObjectException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Also stored on ErrorCode so handlers can read the number directly.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when deleting an access object fails in the database.
    /// </summary>
    public class DeleteAccessObjectException : Exception
    {
        /// <summary>
        /// Formats the same way as CreateAccessObjectException.
        /// </summary>
        public DeleteAccessObjectException(string message, int errorCode)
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
