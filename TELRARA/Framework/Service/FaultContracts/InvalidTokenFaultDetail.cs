using System;
using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.FaultContracts
{
    /// <summary>
    /// Fault for detailed provide, that invalid token. Can be returned from each servic endpoints
    /// </summary>
    [Serializable]
    [DataContract]
    public class InvalidTokenFaultDetail
    {
        /// <summary>
        /// Gets or sets service message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Creates a new instance of the  <see cref="InvalidTokenFaultDetail"/> class
        /// </summary>
        /// <param name="message">Message</param>
        public InvalidTokenFaultDetail(string message)
        {
            // Stored as given without checks, so a null message is sent as a null Message.
            Message = message;
        }
    }
}
