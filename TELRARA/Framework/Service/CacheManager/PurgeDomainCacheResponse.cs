using System.Runtime.Serialization;
using TELRARA.Framework.Service.Messages;

namespace TELRARA.Framework.Service.CacheManager
{
    /// <summary>
    /// Purge cache response body
    /// </summary>
    [DataContract]
    public class PurgeDomainCacheResponse : ServiceResponse
    {
        /// <summary>
        /// Creates new instance of the <seealso cref="PurgeDomainCacheResponse">PurgeCacheResponse</seealso> class
        /// </summary>
        public PurgeDomainCacheResponse()
            : base()
        {
        }
    }
}
