// Stand-in for the TELRARA Messaging platform service (TELRARA.Messaging.Common), which this program calls and does not contain.
using System;

namespace TELRARA.Messaging.Common.Domain
{
    /// <summary>
    /// A message to be sent to a domain.
    /// </summary>
    [Serializable]
    public class SendMessageRequest
    {
        public string Domain { get; set; }

        public string MessageId { get; set; }

        public string MessageType { get; set; }

        public string MessageData { get; set; }
    }
}
