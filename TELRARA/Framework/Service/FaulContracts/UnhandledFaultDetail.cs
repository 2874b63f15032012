using System;
using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.FaulContracts
{
    /// <summary>
    /// Fault for detailed provide, that an unhandled error occured
    /// </summary>
    [Serializable]
    [DataContract]
    public class UnhandledFaultDetail
    {
        /// <summary>
        /// Gets or sets fault message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Creates a new instance of the  <see cref="UnhandledFaultDetail"/> class
        /// </summary>
        /// <param name="message">Message</param>
        public UnhandledFaultDetail(string message)
        {
            // Stored as given without checks, so a null message is sent as a null Message.
            Message = message;
        }
    }
}
