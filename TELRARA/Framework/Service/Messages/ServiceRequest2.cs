using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.Messages
{
    /// <summary>
    /// Base Service Request2 object
    /// </summary>
    [DataContract]
    public class ServiceRequest2
    {
        /// <summary>
        /// Gets or sets token
        /// </summary>
        [DataMember]
        public string Token { get; set; }
    }
}
