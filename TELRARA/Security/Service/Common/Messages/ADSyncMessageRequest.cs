using System;

namespace TELRARA.Security.Service.Common.Messages
{
    /// <summary>
    /// The message that asks for the synchronization of a domain with the Active Directory
    /// (sent XML serialized by the messaging adapter).
    /// </summary>
    [Serializable]
    public class ADSyncMessageRequest
    {
        /// <summary>
        /// Public read/write properties on a public class with an implicit parameterless
        /// constructor, as XML serialization requires.
        /// </summary>
        public string Token { get; set; }

        public string Domain { get; set; }

        public string EnvironmentCode { get; set; }
    }
}
