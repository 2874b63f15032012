using System;

namespace TELRARA.Security.Common.Exceptions.Role
{
    /// <summary>
    /// Thrown when the role is not found in the domain.
    /// </summary>
    public class RoleNotFoundException : Exception
    {
        /// <summary>
        /// Arguments are domain then code, and the message prints the code first: ("D1", "R1")
        /// gives "Role 'R1' was not found in domain 'D1'". The other domain-and-code role
        /// exceptions follow the same order.
        /// </summary>
        public RoleNotFoundException(string domain, string code)
            : base(String.Format("Role '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one role is found for the code in the domain.
    /// </summary>
    public class AmbiguousRoleFoundException : Exception
    {
        public AmbiguousRoleFoundException(string domain, string code)
            : base(String.Format("Ambiguous role '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the role already exists in the domain.
    /// </summary>
    public class RoleAlreadyExistsException : Exception
    {
        public RoleAlreadyExistsException(string domain, string code)
            : base(String.Format("Role '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the role can't be deleted because it is in use.
    /// </summary>
    public class RoleIsInUseException : Exception
    {
        /// <summary>
        /// Takes only the code, so nothing in the message says which domain the role belongs to.
        /// </summary>
        public RoleIsInUseException(string code)
            : base(String.Format("Role '{0}' is in use", code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a role fails in the database.
    /// </summary>
    public class CreateRoleException : Exception
    {
        /// <summary>
        /// Appends the status code to the message, so ("Insert failed", 4) gives "Insert failed
        /// (error code 4)". The number is also kept in ErrorCode so callers need not parse the
        /// text.
        /// </summary>
        public CreateRoleException(string message, int errorCode)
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
    /// Thrown when updating a role fails in the database.
    /// </summary>
    public class UpdateRoleException : Exception
    {
        public UpdateRoleException(string message, int errorCode)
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
    /// Thrown when deleting a role fails in the database.
    /// </summary>
    public class DeleteRoleException : Exception
    {
        public DeleteRoleException(string message, int errorCode)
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
