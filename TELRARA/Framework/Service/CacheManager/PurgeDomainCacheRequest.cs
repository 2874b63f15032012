using System.Runtime.Serialization;
using TELRARA.Framework.Service.Messages;

namespace TELRARA.Framework.Service.CacheManager
{
    /// <summary>
    /// Purge cache request body
    /// </summary>
    [DataContract]
    public class PurgeDomainCacheRequest : ServiceRequest
    {
        /// <summary>
        /// Gets or sets doamin for which need to be purged cache
        /// </summary>
        [DataMember]
        public string Domain { get; set; }
    }
}
