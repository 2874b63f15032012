using System;

namespace TELRARA.Security.Common.Exceptions.AccessObjectType
{
    /// <summary>
    /// Thrown when the access object type is not found in the domain.
    /// </summary>
    public class AccessObjectTypeNotFoundException : Exception
    {
        /// <summary>
        /// Takes domain then code, and the message prints the code first as {1}.
        /// </summary>
        public AccessObjectTypeNotFoundException(string domain, string code)
            : base(String.Format("Access object type '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one access object type is found for the code in the domain.
    /// </summary>
    public class AmbiguousAccessObjectTypeFoundException : Exception
    {
        public AmbiguousAccessObjectTypeFoundException(string domain, string code)
            : base(String.Format("Ambiguous access object type '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the access object type already exists in the domain.
    /// </summary>
    public class AccessObjectTypeAlreadyExistsException : Exception
    {
        /// <summary>
        /// Both strings are plain arguments; passing them reversed still compiles and prints
        /// wrongly.
        /// </summary>
        public AccessObjectTypeAlreadyExistsException(string domain, string code)
            : base(String.Format("Access object type '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the access object type can't be deleted because it is in use.
    /// </summary>
    public class AccessObjectTypeIsInUseException : Exception
    {
        /// <summary>
        /// Only the type code is taken; unlike its siblings, the message names no domain.
        /// </summary>
        public AccessObjectTypeIsInUseException(string code)
            : base(String.Format("Access object type '{0}' is in use", code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating an access object type fails in the database.
    /// </summary>
    public class CreateAccessObjectTypeException : Exception
    {
        /// <summary>
        /// ("Create failed", 7) reads "Create failed (error code 7)".
        /// </summary>
        public CreateAccessObjectTypeException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Stored too, so callers need not parse the number out of Message.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when deleting an access object type fails in the database.
    /// </summary>
    public class DeleteAccessObjectTypeException : Exception
    {
        /// <summary>
        /// Same format and ErrorCode rule as CreateAccessObjectTypeException.
        /// </summary>
        public DeleteAccessObjectTypeException(string message, int errorCode)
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
