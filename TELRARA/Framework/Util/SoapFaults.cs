using System.Xml.Serialization;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Side of a SOAP fault.
    /// </summary>
    public enum FaultCode
    {
        Client,
        Server
    }

    /// <summary>
    /// Operations that an exception recreatable from a SOAP fault may support.
    /// </summary>
    public enum RecreatableSoapExceptionOperation
    {
        GetData
    }

    /// <summary>
    /// An exception that travels as a SOAP fault with its own code and data.
    /// </summary>
    public interface IRecreatableSoapException
    {
        string SoapCode { get; }

        /// <summary>
        /// Reports whether an operation is available. GetData is the only operation the enum
        /// defines.
        /// </summary>
        bool Supports(RecreatableSoapExceptionOperation operation);

        IXmlSerializable GetData();
    }
}
