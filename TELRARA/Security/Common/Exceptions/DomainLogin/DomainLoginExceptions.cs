using System;

namespace TELRARA.Security.Common.Exceptions.DomainLogin
{
    /// <summary>
    /// Thrown when no domain is found for the login.
    /// </summary>
    public class DomainNotFoundForLoginException : Exception
    {
        /// <summary>
        /// Takes only the login, since the message reports that no domain was found for it.
        /// </summary>
        public DomainNotFoundForLoginException(string login)
            : base(String.Format("Domain was not found for login '{0}'", login))
        {
        }
    }

    /// <summary>
    /// Thrown when the domain login is not found for the login.
    /// </summary>
    public class DomainLoginNotFoundForLoginException : Exception
    {
        /// <summary>
        /// Also login-only, unlike DomainLoginNotFoundException, which takes a domain too.
        /// </summary>
        public DomainLoginNotFoundForLoginException(string login)
            : base(String.Format("Domain login was not found for login '{0}'", login))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one domain login is found for the login.
    /// </summary>
    public class AmbiguousDomainLoginFoundForLoginException : Exception
    {
        public AmbiguousDomainLoginFoundForLoginException(string login)
            : base(String.Format("Ambiguous domain login was found for login '{0}'", login))
        {
        }
    }

    /// <summary>
    /// Thrown when the login is not found in the domain.
    /// </summary>
    public class DomainLoginNotFoundException : Exception
    {
        /// <summary>
        /// Takes domain then login, and the message prints the login first as {1}.
        /// </summary>
        public DomainLoginNotFoundException(string domain, string login)
            : base(String.Format("Login '{1}' was not found in domain '{0}'", domain, login))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one domain login is found in the domain.
    /// </summary>
    public class AmbiguousDomainLoginFoundException : Exception
    {
        /// <summary>
        /// Takes only the domain, so the ambiguous login is not reported.
        /// </summary>
        public AmbiguousDomainLoginFoundException(string domain)
            : base(String.Format("Ambiguous domain login was found in domain '{0}'", domain))
        {
        }
    }

    /// <summary>
    /// Thrown when the login already exists.
    /// </summary>
    public class DomainLoginAlreadyExistsException : Exception
    {
        /// <summary>
        /// The message leads with the login and puts the domain in parentheses.
        /// </summary>
        public DomainLoginAlreadyExistsException(string domain, string login)
            : base(String.Format("Login '{1}' already exists (domain '{0}')", domain, login))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a domain login fails in the database.
    /// </summary>
    public class CreateDomainLoginException : Exception
    {
        /// <summary>
        /// Joins as "message (error code N)": ("Insert failed", 2) gives "Insert failed (error code
        /// 2)".
        /// </summary>
        public CreateDomainLoginException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Exposed on ErrorCode so handlers can read the number without parsing.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when updating a domain login fails in the database.
    /// </summary>
    public class UpdateDomainLoginException : Exception
    {
        /// <summary>
        /// Same format and ErrorCode rule as CreateDomainLoginException.
        /// </summary>
        public UpdateDomainLoginException(string message, int errorCode)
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
    /// Thrown when deleting a domain login fails in the database.
    /// </summary>
    public class DeleteDomainLoginException : Exception
    {
        /// <summary>
        /// Same format and ErrorCode rule again.
        /// </summary>
        public DeleteDomainLoginException(string message, int errorCode)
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
    /// Thrown when purging a domain login fails in the database.
    /// </summary>
    public class PurgeDomainLoginException : Exception
    {
        /// <summary>
        /// Purge has its own type so handlers can tell it apart from an ordinary delete.
        /// </summary>
        public PurgeDomainLoginException(string message, int errorCode)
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
