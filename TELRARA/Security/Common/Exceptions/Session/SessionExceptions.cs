using System;

namespace TELRARA.Security.Common.Exceptions.Session
{
    /// <summary>
    /// Thrown when the session is not found in the domain.
    /// </summary>
    public class SessionNotFoundException : Exception
    {
        /// <summary>
        /// Domain comes first in the arguments, second in the text: ("D1", "S1") gives "Session
        /// 'S1' was not found in domain 'D1'".
        /// </summary>
        public SessionNotFoundException(string domain, string sid)
            : base(String.Format("Session '{1}' was not found in domain '{0}'", domain, sid))
        {
        }
    }

    /// <summary>
    /// Thrown when more than one session is found for the id in the domain.
    /// </summary>
    public class AbmiguousSessionException : Exception
    {
        /// <summary>
        /// Same argument order and message shape as SessionNotFoundException.
        /// </summary>
        public AbmiguousSessionException(string domain, string sid)
            : base(String.Format("Ambiguous session '{1}' was found in domain '{0}'", domain, sid))
        {
        }
    }

    /// <summary>
    /// Thrown when the session has expired.
    /// </summary>
    public class SessionExpiredException : Exception
    {
        public SessionExpiredException(string domain, string sid)
            : base(String.Format("Session '{1}' has expired in domain '{0}'", domain, sid))
        {
        }
    }
}
