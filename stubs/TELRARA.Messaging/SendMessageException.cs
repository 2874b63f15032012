// Stand-in for the TELRARA Messaging platform service (TELRARA.Messaging.Common), which this program calls and does not contain.
using System;

namespace TELRARA.Messaging.Common.Domain.Exceptions
{
    /// <summary>
    /// Thrown when a message could not be sent.
    /// </summary>
    [Serializable]
    public class SendMessageException : Exception
    {
        public SendMessageException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
