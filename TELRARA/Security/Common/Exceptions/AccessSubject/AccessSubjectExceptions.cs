using System;

namespace TELRARA.Security.Common.Exceptions.AccessSubject
{
    /// <summary>
    /// Thrown when the access subject is not found in the domain.
    /// </summary>
    public class AccessSubjectNotFoundException : Exception
    {
        /// <summary>
        /// The domain comes first in the signature but second in the message, so keep the order.
        /// </summary>
        public AccessSubjectNotFoundException(string domain, string code)
            : base(String.Format("Access subject '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one access subject is found for the code in the domain.
    /// </summary>
    public class AmbiguousAccessSubjectFoundException : Exception
    {
        /// <summary>
        /// Same argument order: the domain, then the ambiguous code.
        /// </summary>
        public AmbiguousAccessSubjectFoundException(string domain, string code)
            : base(String.Format("Ambiguous access subject '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the access subject already exists in the domain.
    /// </summary>
    public class AccessSubjectAlreadyExistsException : Exception
    {
        public AccessSubjectAlreadyExistsException(string domain, string code)
            : base(String.Format("Access subject '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating an access subject fails in the database.
    /// </summary>
    public class CreateAccessSubjectException : Exception
    {
        /// <summary>
        /// Joins as "message (error code N)": ("Insert failed", 3) gives "Insert failed (error code
        /// 3)".
        /// </summary>
        public CreateAccessSubjectException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Kept as a property so handlers can test the code without parsing text.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when deleting an access subject fails in the database.
    /// </summary>
    public class DeleteAccessSubjectException : Exception
    {
        /// <summary>
        /// Same format and ErrorCode rule as CreateAccessSubjectException.
        /// </summary>
        public DeleteAccessSubjectException(string message, int errorCode)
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
