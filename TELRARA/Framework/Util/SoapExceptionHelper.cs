using System;
using System.IO;
using System.Text;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;

namespace TELRARA.Framework.Util
{
	/// <summary>
	/// Helper methods for creating and reading SOAP faults.
	/// </summary>
	public static class SoapExceptionHelper
	{
		/// <summary>
		/// The default Web Service namespace
		/// </summary>
		private const string WebServiceNameSpace = "http://www.tempuri.org/telrara";
		
        /// <summary>
		/// Returns SoapException which can be thrown by Web Service method.
		/// </summary>
		/// <param name="uri">URI describing SOAP fault.</param>
		/// <param name="errorMessage">Error message.</param>
        /// <param name="code">The SOAP fault code.</param>
        /// <returns>
        /// Exception used to throw SOAP faults from Web Services.
        /// </returns>
        public static SoapException RaiseException (string uri, string errorMessage, FaultCode code)
		{
			return RaiseException(uri, errorMessage, string.Empty, string.Empty, code);
		}

        public static SoapException RaiseException (string uri, string webServiceNamespace, Exception e, string errorNumber, string errorSource, FaultCode code)
	    {
	        // A caller-supplied errorNumber wins. The exception's SoapCode is used only when
	        // errorNumber is null or empty.
	        if (string.IsNullOrEmpty(errorNumber) && (e != null) && e is IRecreatableSoapException)
	        {
	            errorNumber = (e as IRecreatableSoapException).SoapCode;
	        }
		    IXmlSerializable xmlData = null;
		    // The is check covers a null e, but e.Message below does not, so e must be non-null.
		    if (e is IRecreatableSoapException && (e as IRecreatableSoapException).Supports(RecreatableSoapExceptionOperation.GetData))
		    {
		        xmlData = (e as IRecreatableSoapException).GetData();
		    }
		    // e.Message goes into the ErrorMessage detail node. e.ToString(), which includes the
		    // stack trace, becomes the SoapException's Message.
		    return RaiseException(uri, webServiceNamespace, e.Message, e.ToString(), errorNumber, errorSource, xmlData, code);
	    }

        /// <summary>
        /// Returns SoapException which can be thrown by Web Service method.
        /// </summary>
        /// <param name="uri">URI describing SOAP fault.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="errorNumber">Error number.</param>
        /// <param name="errorSource">Error source.</param>
        /// <param name="code">The SOAP fault code.</param>
        /// <returns>
        /// Exception used to throw SOAP faults from Web Services.
        /// </returns>
		public static SoapException RaiseException (string uri, string errorMessage, string errorNumber,
			string errorSource, FaultCode code)
        {
            return RaiseException(uri, WebServiceNameSpace, errorMessage, errorNumber, errorSource, code);
        }

        /// <summary>
        /// Returns SoapException which can be thrown by Web Service method.
        /// </summary>
        /// <param name="uri">URI describing SOAP fault.</param>
        /// <param name="errorMessage">Error message.</param>
        /// <param name="errorNumber">Error number.</param>
        /// <param name="errorSource">Error source.</param>
        /// <param name="code">The SOAP fault code.</param>
        /// <returns>
        /// Exception used to throw SOAP faults from Web Services.
        /// </returns>
        public static SoapException RaiseException(string uri, string webServiceNamespace, string errorMessage, string errorNumber,
            string errorSource, FaultCode code)
	    {
	        return RaiseException(uri, webServiceNamespace, errorMessage, null, errorNumber, errorSource, null, code);
	    }
        
		/// <summary>
		/// Returns SoapException which can be thrown by Web Service method.
		/// </summary>
		/// <param name="uri">URI describing SOAP fault.</param>
        /// <param name="webServiceNamespace">Namespace used for Web Service.</param>
        /// <param name="plainErrorMessage">Error message.</param>
        /// <param name="fullErrorMessage">Full error message (if null, the plainErrorMessage is used).</param>
		/// <param name="errorNumber">Error number.</param>
		/// <param name="errorSource">Error source.</param>
        /// <param name="exceptionData">Serialized exception data.</param>
        /// <param name="code">The SOAP fault code.</param>
        /// <returns>Exception used to throw SOAP faults from Web Services.</returns>
        private static SoapException RaiseException(string uri, string webServiceNamespace, string plainErrorMessage, string fullErrorMessage,
			string errorNumber, string errorSource, IXmlSerializable exceptionData, FaultCode code)
		{
			XmlQualifiedName soapFaultCode = null;

			// Any other FaultCode value leaves soapFaultCode null.
			switch (code)
			{
			case FaultCode.Client:
				soapFaultCode = SoapException.ClientFaultCode;
				break;
			case FaultCode.Server:
				soapFaultCode = SoapException.ServerFaultCode;
				break;
			}

			XmlDocument doc = new XmlDocument();
			// The element is named after SoapException.DetailElementName so that it is carried as
			// the fault's detail element.
			XmlNode xml = doc.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);
			// The child nodes use webServiceNamespace, but the readers below match by LocalName
			// only, so any namespace reads back.
			XmlNode errorNode = doc.CreateNode(XmlNodeType.Element, "Error", webServiceNamespace);

			XmlNode errorNumberNode = doc.CreateNode(XmlNodeType.Element, "ErrorNumber", webServiceNamespace);
			errorNumberNode.InnerText = errorNumber;
			
			XmlNode errorMessageNode = doc.CreateNode(XmlNodeType.Element, "ErrorMessage", webServiceNamespace);
			errorMessageNode.InnerText = plainErrorMessage;

			XmlNode errorSourceNode = doc.CreateNode(XmlNodeType.Element, "ErrorSource", webServiceNamespace);
			errorSourceNode.InnerText = errorSource;

            XmlNode errorDataNode = doc.CreateNode(XmlNodeType.Element, "ErrorData", webServiceNamespace);
		    if (exceptionData != null)
		    {
                // The data is stored as text under Body, which GetExceptionSerializedData reads
                // back.
                XmlHelper.AddNode(errorDataNode, "Body", XmlHelper.GetAsString(exceptionData));
		    }
		    errorNode.AppendChild(errorNumberNode);
			errorNode.AppendChild(errorMessageNode);
			errorNode.AppendChild(errorSourceNode);
			// ErrorData is always added, even when there is no data, so its absence means the
			// detail was not built here.
			errorNode.AppendChild(errorDataNode);
			xml.AppendChild (errorNode);

			// An empty fullErrorMessage falls back to plainErrorMessage.
			SoapException ex = new SoapException(
                string.IsNullOrEmpty(fullErrorMessage) ? plainErrorMessage : fullErrorMessage, 
                soapFaultCode, uri, xml);

			return ex;
		}

		/// <summary>
		/// Returns error message.
		/// </summary>
		/// <param name="e">SoapException.</param>
		/// <returns>Error message.</returns>
		public static string GetErrorMessage (SoapException e)
		{
			// A null e throws ArgumentException and not ArgumentNullException.
			if (e == null) throw new ArgumentException ("e");

			// A detail with no text falls back to Message.
			if (e.Detail == null || string.IsNullOrEmpty(e.Detail.InnerText))
			{
				return e.Message;
			}
			
            try 
			{
				// Put Detail.InnerXml into XmlDocument to parse it
				XmlDocument doc = new XmlDocument();
				// Without a resolver, LoadXml fetches no external DTDs or entities.
				doc.XmlResolver = null;
				// InnerXml holds the Error element, so DocumentElement is Error and its children
				// are the fields. Content with several top-level nodes throws XmlException and
				// uses the fallback.
				doc.LoadXml(e.Detail.InnerXml);

				XmlNodeList nodes = doc.DocumentElement != null ? doc.DocumentElement.ChildNodes : null;

				XmlNode errorMessageNode = null;

				if (nodes != null && nodes.Count > 0)
				{
					foreach (XmlNode node in nodes)
					{
						if (node.LocalName.Equals("ErrorMessage"))
						{
							errorMessageNode = node;
							break;
						}
					}
				}

				if (errorMessageNode == null)
				{
					// A missing node is raised as XmlException so that the same catch handles both
					// parse failures and absence.
					throw new XmlException();
				}

				return errorMessageNode.InnerText;
			}
			catch (XmlException)
			{
				// Falls back to all text in the detail.
				return e.Detail.InnerText;
			}
		}

		/// <summary>
		/// Returns error number.
		/// </summary>
		/// <param name="e">SoapException.</param>
		/// <returns>Error number.</returns>
		public static string GetErrorNumber (SoapException e)
		{
			if (e == null) throw new ArgumentException ("e");

			if (e.Detail == null || string.IsNullOrEmpty (e.Detail.InnerText))
			{
				return e.Message;
			}
			
            try 
			{
				// Put Detail.InnerXml into XmlDocument to parse it
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.LoadXml(e.Detail.InnerXml);

				XmlNodeList nodes = doc.DocumentElement != null ? doc.DocumentElement.ChildNodes : null;

				XmlNode errorNumberNode = null;

				if (nodes != null && nodes.Count > 0)
				{
					foreach (XmlNode node in nodes)
					{
						if (node.LocalName.Equals("ErrorNumber"))
						{
							errorNumberNode = node;
							break;
						}
					}
				}
				
				if (errorNumberNode == null)
				{
					throw new XmlException();
				}

				return errorNumberNode.InnerText;
			}
			catch (XmlException)
			{
				return null; // do not return empty string since its ambiguous with actual error number - empty string
			}
		}

        /// <summary>
        /// Returns a reader over the serialized exception data.
        /// </summary>
        /// <param name="e">SoapException.</param>
        /// <returns>XmlReader over the serialized data, or null.</returns>
        public static XmlReader GetExceptionSerializedData (SoapException e)
        {
            if (e == null) throw new ArgumentException("e");

            if (e.Detail == null || string.IsNullOrEmpty(e.Detail.InnerText))
            {
                // Null means the exception carries no serialized data.
                return null;
            }

            try
            {
                // Put Detail.InnerXml into XmlDocument to parse it
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(e.Detail.InnerXml);

                XmlNodeList nodes = doc.DocumentElement != null ? doc.DocumentElement.ChildNodes : null;

                XmlNode errorDataNode = null;

                if (nodes != null && nodes.Count > 0)
                {
                    foreach (XmlNode node in nodes)
                    {
                        if (node.LocalName.Equals("ErrorData"))
                        {
                            errorDataNode = node;
                            break;
                        }
                    }
                }

                if (errorDataNode == null)
                {
                    throw new XmlException();
                }

                // The Body text is re-encoded as UTF-8 for the reader. The caller owns the
                // returned reader, and the stream is not disposed here.
                string serializedData = XmlHelper.GetSingleNodeValueAsString(errorDataNode, "Body");
                if (!string.IsNullOrEmpty(serializedData))
                {
                    byte[] data = Encoding.UTF8.GetBytes(serializedData);
                    MemoryStream ms = new MemoryStream();
                    ms.Write(data, 0, data.Length);
                    ms.Seek(0, SeekOrigin.Begin);
                    XmlReader reader = XmlReader.Create(ms);
                    return reader;
                }
                return null;
            }
            catch (XmlException)
            {
                return null;
            }
        }

		/// <summary>
		/// Returns full error text.
		/// </summary>
		/// <param name="e">SoapException.</param>
		/// <returns>Full error text.</returns>
		public static string GetFullErrorText (SoapException e)
		{
			if (e == null) throw new ArgumentException ("e");
			
            // Message holds the full text, because RaiseException passes fullErrorMessage, when
            // present, as the message.
            return e.Message;
		}
    }
}
