using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace TELRARA.Framework.Service.FaultContracts
{
    /// <summary>
    /// Fault for detailed provide, that some error occured. Can be returned from each service endpoints
    /// </summary>
    [Serializable]
    [DataContract]
    public class GeneralFaultDetail
    {
        /// <summary>
        /// Reason for potential general server error.
        /// </summary>
        private const string GENERAL_SERVICE_ERROR_REASON =
            "General server error occured. The possible reasons are: invalid server configuration or other internal server error.";

        /// <summary>
        /// Gets or sets fault message
        /// </summary>
        [DataMember]
        public string Message { get; set; }

        /// <summary>
        /// Creates fault exception with General fault contract and general error reason
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns></returns>
        public static FaultException<GeneralFaultDetail> CreateFaultException(string message)
        {
            // Only the detail carries the caller's message; the fault reason is always the fixed
            // general text, so clients must read Detail.Message for specifics.
            return new FaultException<GeneralFaultDetail>(
                new GeneralFaultDetail {Message = message},
                GeneralFaultDetail.GENERAL_SERVICE_ERROR_REASON);
        }
    }
}
