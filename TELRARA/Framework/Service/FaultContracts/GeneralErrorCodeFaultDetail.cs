using System;
using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.FaultContracts
{
    /// <summary>
    /// Fault for detailed provide, that an error with a code occured. Can be returned from each servic endpoints
    /// </summary>
    [Serializable]
    [DataContract]
    public class GeneralErrorCodeFaultDetail
    {
        /// <summary>
        /// Gets or sets error message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets error code
        /// </summary>
        [DataMember]
        public int ErrorCode { get; set; }
    }
}
