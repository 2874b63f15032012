using System;

namespace TELRARA.Security.Common.Exceptions.Domain
{
    /// <summary>
    /// Thrown when the domain is not found.
    /// </summary>
    public class DomainNotFoundException : Exception
    {
        /// <summary>
        /// Only the domain code is taken and quoted as given; a null prints as empty.
        /// </summary>
        public DomainNotFoundException(string domain)
            : base(String.Format("Domain '{0}' was not found", domain))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one domain is found for the code.
    /// </summary>
    public class AmbiguousDomainFoundException : Exception
    {
        public AmbiguousDomainFoundException(string domain)
            : base(String.Format("Ambiguous domain '{0}' was found", domain))
        {
        }
    }

    /// <summary>
    /// Thrown when the domain already exists.
    /// </summary>
    public class DomainAlreadyExistsException : Exception
    {
        /// <summary>
        /// The parameter is named code but fills the same place as domain in the sibling
        /// exceptions.
        /// </summary>
        public DomainAlreadyExistsException(string code)
            : base(String.Format("Domain '{0}' already exists", code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a domain fails in the database.
    /// </summary>
    public class CreateDomainException : Exception
    {
        /// <summary>
        /// Formats "message (error code N)": ("Create failed", 4) gives "Create failed (error code
        /// 4)".
        /// </summary>
        public CreateDomainException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Exposed via ErrorCode so callers can branch on the number.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when updating a domain fails in the database.
    /// </summary>
    public class UpdateDomainException : Exception
    {
        /// <summary>
        /// Same format and ErrorCode rule as CreateDomainException.
        /// </summary>
        public UpdateDomainException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when deleting a domain fails in the database.
    /// </summary>
    public class DeleteDomainException : Exception
    {
        /// <summary>
        /// Same again; only the type tells delete failures apart from create and update failures.
        /// </summary>
        public DeleteDomainException(string message, int errorCode)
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
