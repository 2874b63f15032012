using System;

namespace TELRARA.Security.Common.Exceptions.Permission
{
    /// <summary>
    /// Thrown when the permission is not found in the domain.
    /// </summary>
    public class PermissionNotFoundException : Exception
    {
        /// <summary>
        /// Domain comes first in the arguments but second in the message: ("D1", "P1") gives
        /// "Permission 'P1' was not found in domain 'D1'".
        /// </summary>
        public PermissionNotFoundException(string domain, string code)
            : base(String.Format("Permission '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one permission is found for the code in the domain.
    /// </summary>
    public class AmbiguousPermissionFoundException : Exception
    {
        public AmbiguousPermissionFoundException(string domain, string code)
            : base(String.Format("Ambiguous permission '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the permission already exists in the domain.
    /// </summary>
    public class PermissionAlreadyExistsException : Exception
    {
        public PermissionAlreadyExistsException(string domain, string code)
            : base(String.Format("Permission '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a permission fails in the database.
    /// </summary>
    public class CreatePermissionException : Exception
    {
        /// <summary>
        /// The message and ErrorCode hold the same number: ("Insert failed", 2) gives "Insert
        /// failed (error code 2)" with ErrorCode 2.
        /// </summary>
        public CreatePermissionException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Set only here; the private setter keeps it fixed afterwards.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when deleting a permission fails in the database.
    /// </summary>
    public class DeletePermissionException : Exception
    {
        public DeletePermissionException(string message, int errorCode)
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
