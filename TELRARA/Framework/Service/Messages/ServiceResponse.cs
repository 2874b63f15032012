using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.Messages
{
    /// <summary>
    /// Base Service response
    /// </summary>
    [DataContract]
    public class ServiceResponse
    {
        /// <summary>
        /// Until set, ErrorCode is 0 and ErrorMessage is null, and that is what a new response
        /// serializes.
        /// </summary>
        private int ec;
        private string em;

        /// <summary>
        /// Error code returned by this service
        /// </summary>
        [DataMember]
        public int ErrorCode
        {
            get { return ec; }
            set { ec = value; }
        }

        /// <summary>
        /// Error message returned by this service
        /// </summary>
        [DataMember]
        public string ErrorMessage
        {
            get { return em; }
            set { em = value; }
        }
    }
}
