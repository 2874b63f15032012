using System;
using System.Runtime.Serialization;


namespace TELRARA.Framework.Service.FaultContracts
{
    /// <summary>
    /// Fault for detailed provide, that invalid domain. Can be returned from each servic endpoints
    /// </summary>
    [Serializable]
    [DataContract]
    public class InvalidDomainFaultDetail
    {
        /// <summary>
        /// Gets or sets service message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Creates a new instance of the  <see cref="InvalidDomainFaultDetail"/> class
        /// </summary>
        /// <param name="message">Message</param>
        public InvalidDomainFaultDetail(string message)
        {
            // Stored as given without checks, so a null message is sent as a null Message.
            Message = message;
        }
    }
}
