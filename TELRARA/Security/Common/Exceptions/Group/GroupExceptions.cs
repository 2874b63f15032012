using System;

namespace TELRARA.Security.Common.Exceptions.Group
{
    /// <summary>
    /// Thrown when the group is not found in the domain.
    /// </summary>
    public class GroupNotFoundException : Exception
    {
        /// <summary>
        /// Arguments are domain then code, but the message prints the code first: ("D1", "G1")
        /// gives "Group 'G1' was not found in domain 'D1'". The other domain-and-code exceptions in
        /// this file keep that order.
        /// </summary>
        public GroupNotFoundException(string domain, string code)
            : base(String.Format("Group '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one group is found for the code in the domain.
    /// </summary>
    public class AmbiguousGroupFoundException : Exception
    {
        /// <summary>
        /// Unlike AmbiguousGroupByCodeFoundException, this one carries the domain in its message.
        /// </summary>
        public AmbiguousGroupFoundException(string domain, string code)
            : base(String.Format("Ambiguous group '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the group already exists in the domain.
    /// </summary>
    public class GroupAlreadyExistsException : Exception
    {
        public GroupAlreadyExistsException(string domain, string code)
            : base(String.Format("Group '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the group can't be deleted because it is in use.
    /// </summary>
    public class GroupIsInUseException : Exception
    {
        /// <summary>
        /// Only the code is taken, so the message names no domain.
        /// </summary>
        public GroupIsInUseException(string code)
            : base(String.Format("Group '{0}' is in use", code))
        {
        }
    }

    /// <summary>
    /// Thrown when the group already depends on the other group.
    /// </summary>
    public class GroupDependencyAlreadyExistsException : Exception
    {
        /// <summary>
        /// sourceGroup is the one depending on targetGroup: ("D1", "A", "B") gives "Dependency of
        /// group 'A' on group 'B' already exists in domain 'D1'".
        /// </summary>
        public GroupDependencyAlreadyExistsException(string domain, string sourceGroup, string targetGroup)
            : base(String.Format("Dependency of group '{1}' on group '{2}' already exists in domain '{0}'", domain, sourceGroup, targetGroup))
        {
        }
    }

    /// <summary>
    /// Thrown when the group does not depend on the other group.
    /// </summary>
    public class GroupDependencyNotFoundException : Exception
    {
        public GroupDependencyNotFoundException(string domain, string sourceGroup, string targetGroup)
            : base(String.Format("Dependency of group '{1}' on group '{2}' was not found in domain '{0}'", domain, sourceGroup, targetGroup))
        {
        }
    }

    /// <summary>
    /// Thrown when no group has the code.
    /// </summary>
    public class GroupByCodeNotFoundException : Exception
    {
        /// <summary>
        /// No domain is taken; the message holds only the group value passed in.
        /// </summary>
        public GroupByCodeNotFoundException(string group)
            : base(String.Format("Group '{0}' was not found", group))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one group has the code.
    /// </summary>
    public class AmbiguousGroupByCodeFoundException : Exception
    {
        public AmbiguousGroupByCodeFoundException(string group)
            : base(String.Format("Ambiguous group '{0}' was found", group))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a group fails in the database.
    /// </summary>
    public class CreateGroupException : Exception
    {
        /// <summary>
        /// The status code goes both into the text and into ErrorCode: ("Insert failed", 3) gives
        /// "Insert failed (error code 3)" with ErrorCode 3. The update and delete variants format
        /// the same way.
        /// </summary>
        public CreateGroupException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // The setter is private, so the code is fixed once the exception is built.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when updating a group fails in the database.
    /// </summary>
    public class UpdateGroupException : Exception
    {
        public UpdateGroupException(string message, int errorCode)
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
    /// Thrown when deleting a group fails in the database.
    /// </summary>
    public class DeleteGroupException : Exception
    {
        public DeleteGroupException(string message, int errorCode)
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
