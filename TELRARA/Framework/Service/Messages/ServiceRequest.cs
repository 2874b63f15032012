using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.Messages
{
    /// <summary>
    /// Base Service Request object
    /// </summary>
    [DataContract]
    public class ServiceRequest
    {
        /// <summary>
        /// Gets or sets token
        /// </summary>
        [DataMember]
        public string Token { get; set; }
    }
}
