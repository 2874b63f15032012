using System;

namespace TELRARA.Security.Common.Exceptions.User
{
    /// <summary>
    /// Thrown when the user is not found in the domain.
    /// </summary>
    public class UserNotFoundException : Exception
    {
        /// <summary>
        /// Arguments are domain then code, printed code first: ("D1", "U1") gives "User 'U1' was
        /// not found in domain 'D1'". Every two-argument exception in this file keeps that order.
        /// </summary>
        public UserNotFoundException(string domain, string code)
            : base(String.Format("User '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one user is found for the code in the domain.
    /// </summary>
    public class AmbiguousUserFoundException : Exception
    {
        /// <summary>
        /// Same argument order as UserNotFoundException; only the message wording differs.
        /// </summary>
        public AmbiguousUserFoundException(string domain, string code)
            : base(String.Format("Ambiguous user '{1}' was found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the user already exists in the domain.
    /// </summary>
    public class UserAlreadyExistsException : Exception
    {
        public UserAlreadyExistsException(string domain, string code)
            : base(String.Format("User '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the user can't be deleted because it is in use.
    /// </summary>
    public class UserIsInUseException : Exception
    {
        /// <summary>
        /// Only the code is taken, so the message names no domain.
        /// </summary>
        public UserIsInUseException(string code)
            : base(String.Format("User '{0}' is in use", code))
        {
        }
    }

    /// <summary>
    /// Thrown when no user of the domain has the login.
    /// </summary>
    public class UserNotFoundForLoginException : Exception
    {
        /// <summary>
        /// The lookup value is a login, not a user code, so the message carries the login: ("D1",
        /// "L1") gives "User was not found for login 'L1' in domain 'D1'".
        /// </summary>
        public UserNotFoundForLoginException(string domain, string login)
            : base(String.Format("User was not found for login '{1}' in domain '{0}'", domain, login))
        {
        }
    }

    /// <summary>
    /// Thrown when no user of the domain has the email.
    /// </summary>
    public class UserNotFoundForEmailException : Exception
    {
        /// <summary>
        /// Same shape as the login case, with the email in place of the login.
        /// </summary>
        public UserNotFoundForEmailException(string domain, string email)
            : base(String.Format("User was not found for email '{1}' in domain '{0}'", domain, email))
        {
        }
    }

    /// <summary>
    /// Thrown when the profile of user is not found in the domain.
    /// </summary>
    public class UserProfileNotFoundException : Exception
    {
        /// <summary>
        /// The code is the user's code; the message reads "Profile of user '...'", and there is no
        /// separate profile id.
        /// </summary>
        public UserProfileNotFoundException(string domain, string code)
            : base(String.Format("Profile of user '{1}' was not found in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the profile of user already exists in the domain.
    /// </summary>
    public class UserProfileAlreadyExistsException : Exception
    {
        public UserProfileAlreadyExistsException(string domain, string code)
            : base(String.Format("Profile of user '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the preference of user already exists in the domain.
    /// </summary>
    public class UserPreferenceAlreadyExistsException : Exception
    {
        /// <summary>
        /// Takes the user code, although AdministrationService reads and writes preferences by
        /// login.
        /// </summary>
        public UserPreferenceAlreadyExistsException(string domain, string code)
            : base(String.Format("Preference of user '{1}' already exists in domain '{0}'", domain, code))
        {
        }
    }

    /// <summary>
    /// Thrown when no user has the code.
    /// </summary>
    public class UserByCodeNotFoundException : Exception
    {
        /// <summary>
        /// No domain is taken; the message holds only the value passed in.
        /// </summary>
        public UserByCodeNotFoundException(string user)
            : base(String.Format("User '{0}' was not found", user))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one user has the code.
    /// </summary>
    public class AmbiguousUserByCodeFoundException : Exception
    {
        public AmbiguousUserByCodeFoundException(string user)
            : base(String.Format("Ambiguous user '{0}' was found", user))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a user fails in the database.
    /// </summary>
    public class CreateUserException : Exception
    {
        /// <summary>
        /// The status code ends up in the text and in ErrorCode: ("Insert failed", 7) gives "Insert
        /// failed (error code 7)" with ErrorCode 7. The update and delete variants below format the
        /// same way.
        /// </summary>
        public CreateUserException(string message, int errorCode)
            : base(String.Format("{0} (error code {1})", message, errorCode))
        {
            // Private setter: the value is fixed once constructed.
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the status code the database returned.
        /// </summary>
        public int ErrorCode { get; private set; }
    }

    /// <summary>
    /// Thrown when updating a user fails in the database.
    /// </summary>
    public class UpdateUserException : Exception
    {
        public UpdateUserException(string message, int errorCode)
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
    /// Thrown when deleting a user fails in the database.
    /// </summary>
    public class DeleteUserException : Exception
    {
        public DeleteUserException(string message, int errorCode)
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
    /// Thrown when the signature of the user is not found in the domain.
    /// </summary>
    public class UserSignatureNotFoundException : Exception
    {
        /// <summary>
        /// Three arguments, domain, user code and signature code, printed in reverse order: ("D1",
        /// "U1", "S1") gives "Signature 'S1' of user 'U1' was not found in domain 'D1'".
        /// </summary>
        public UserSignatureNotFoundException(string domain, string userCode, string code)
            : base(String.Format("Signature '{2}' of user '{1}' was not found in domain '{0}'", domain, userCode, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one signature of the user is found for the code.
    /// </summary>
    public class AmbiguousUserSignatureFoundException : Exception
    {
        /// <summary>
        /// Same argument order as UserSignatureNotFoundException. The ambiguity is within one
        /// user's signatures, not across users.
        /// </summary>
        public AmbiguousUserSignatureFoundException(string domain, string userCode, string code)
            : base(String.Format("Ambiguous signature '{2}' of user '{1}' was found in domain '{0}'", domain, userCode, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the signature of the user already exists.
    /// </summary>
    public class UserSignatureAlreadyExistsException : Exception
    {
        public UserSignatureAlreadyExistsException(string domain, string userCode, string code)
            : base(String.Format("Signature '{2}' of user '{1}' already exists in domain '{0}'", domain, userCode, code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a signature fails in the database.
    /// </summary>
    public class CreateUserSignatureException : Exception
    {
        /// <summary>
        /// Same formatting as CreateUserException; ErrorCode repeats the number shown in the text.
        /// </summary>
        public CreateUserSignatureException(string message, int errorCode)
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
    /// Thrown when updating a signature fails in the database.
    /// </summary>
    public class UpdateUserSignatureException : Exception
    {
        public UpdateUserSignatureException(string message, int errorCode)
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
    /// Thrown when deleting a signature fails in the database.
    /// </summary>
    public class DeleteUserSignatureException : Exception
    {
        public DeleteUserSignatureException(string message, int errorCode)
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
    /// Thrown when the stamp of the user is not found in the domain.
    /// </summary>
    public class UserStampNotFoundException : Exception
    {
        /// <summary>
        /// Argument order matches the signature exceptions: domain, user code, then the stamp code,
        /// which the message prints first.
        /// </summary>
        public UserStampNotFoundException(string domain, string userCode, string code)
            : base(String.Format("Stamp '{2}' of user '{1}' was not found in domain '{0}'", domain, userCode, code))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one stamp of the user is found for the code.
    /// </summary>
    public class AmbiguousUserStampFoundException : Exception
    {
        public AmbiguousUserStampFoundException(string domain, string userCode, string code)
            : base(String.Format("Ambiguous stamp '{2}' of user '{1}' was found in domain '{0}'", domain, userCode, code))
        {
        }
    }

    /// <summary>
    /// Thrown when the stamp of the user already exists.
    /// </summary>
    public class UserStampAlreadyExistsException : Exception
    {
        public UserStampAlreadyExistsException(string domain, string userCode, string code)
            : base(String.Format("Stamp '{2}' of user '{1}' already exists in domain '{0}'", domain, userCode, code))
        {
        }
    }

    /// <summary>
    /// Thrown when creating a stamp fails in the database.
    /// </summary>
    public class CreateUserStampException : Exception
    {
        /// <summary>
        /// Same formatting as CreateUserException: the message followed by "(error code N)", with N
        /// also kept in ErrorCode.
        /// </summary>
        public CreateUserStampException(string message, int errorCode)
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
    /// Thrown when updating a stamp fails in the database.
    /// </summary>
    public class UpdateUserStampException : Exception
    {
        public UpdateUserStampException(string message, int errorCode)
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
    /// Thrown when deleting a stamp fails in the database.
    /// </summary>
    public class DeleteUserStampException : Exception
    {
        public DeleteUserStampException(string message, int errorCode)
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
