/*
 * Defines the exceptions thrown when authorization, session creation, expired-session clearing or
 * session validation fails, each with a message naming the domain and, for invalid sessions, the
 * session id. Three of them pair a constructor without an inner exception with one that keeps it
 * as the cause; ClearExpiredSessionsException has only the latter.
 */
using System;

namespace TELRARA.Security.Common.Exceptions
{
    /// <summary>
    /// Thrown when an authorization check fails.
    /// </summary>
    public class AuthorizationException : Exception
    {
        public AuthorizationException(string domain)
            : base(String.Format("Authorization failed in domain '{0}'", domain))
        {
        }

        /// <summary>
        /// Same message as the overload above, with innerException kept as the cause.
        /// </summary>
        public AuthorizationException(string domain, Exception innerException)
            : base(String.Format("Authorization failed in domain '{0}'", domain), innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when a session can't be created.
    /// </summary>
    public class CreateSessionException : Exception
    {
        public CreateSessionException(string domain)
            : base(String.Format("Create session failed in domain '{0}'", domain))
        {
        }

        public CreateSessionException(string domain, Exception innerException)
            : base(String.Format("Create session failed in domain '{0}'", domain), innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when the expired sessions can't be cleared.
    /// </summary>
    public class ClearExpiredSessionsException : Exception
    {
        /// <summary>
        /// The only constructor, so callers must always supply the cause.
        /// </summary>
        public ClearExpiredSessionsException(string domain, Exception innerException)
            : base(String.Format("Clear expired sessions failed in domain '{0}'", domain), innerException)
        {
        }
    }

    /// <summary>
    /// Thrown when a session is not valid.
    /// </summary>
    public class InvalidSessionException : Exception
    {
        /// <summary>
        /// Domain fills {0} and sid fills {1}: domain d with sid s1 gives Session 's1' is not valid
        /// in domain 'd'.
        /// </summary>
        public InvalidSessionException(string domain, string sid)
            : base(String.Format("Session '{1}' is not valid in domain '{0}'", domain, sid))
        {
        }

        public InvalidSessionException(string domain, string sid, Exception innerException)
            : base(String.Format("Session '{1}' is not valid in domain '{0}'", domain, sid), innerException)
        {
        }
    }
}
