/*
 * Makes the hosted WCF REST endpoints answer in bare JSON and turns any exception into a JSON
 * ServiceResponse with ErrorCode 500, sent with HTTP status 500. When WCF applies the behavior to
 * an endpoint, AddServerErrorHandlers installs this same instance as the error handler, so
 * ProvideFault builds every fault message. RawContentTypeMapper, when set on a binding, makes WCF
 * pass each request body through as a raw stream, whatever its content type.
 */
using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;

using TELRARA.Framework.Service.Messages;

namespace TELRARA.Host
{
    /// <summary>
    /// Web behavior of the hosted services: JSON answers, and a failure answered as a JSON ServiceResponse with status 500.
    /// </summary>
    public class JsonWebHttpBehavior : WebHttpBehavior, IErrorHandler
    {
        public JsonWebHttpBehavior()
        {
            DefaultOutgoingResponseFormat = WebMessageFormat.Json;
            DefaultBodyStyle = WebMessageBodyStyle.Bare;
        }

        protected override void AddServerErrorHandlers(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            // Clearing first leaves this as the channel dispatcher's only error handler, so no
            // handler added earlier can write the fault.
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Clear();
            endpointDispatcher.ChannelDispatcher.ErrorHandlers.Add(this);
        }

        public bool HandleError(Exception error)
        {
            return true;
        }

        public void ProvideFault(Exception error, MessageVersion version, ref Message fault)
        {
            // Detail exists only on FaultException<T> and is read by reflection because T is not
            // known here. For a plain FaultException no such property is found and detail stays
            // null. A detail with a string Message property supplies the text; otherwise
            // error.Message does.
            object detail = error is FaultException ? error.GetType().GetProperty("Detail")?.GetValue(error) : null;
            string message = detail?.GetType().GetProperty("Message")?.GetValue(detail) as string ?? error.Message;
            var content = new ServiceResponse { ErrorCode = 500, ErrorMessage = message };
            fault = Message.CreateMessage(version, null, content, new DataContractJsonSerializer(typeof(ServiceResponse)));
            fault.Properties.Add(WebBodyFormatMessageProperty.Name, new WebBodyFormatMessageProperty(WebContentFormat.Json));
            var response = new HttpResponseMessageProperty { StatusCode = HttpStatusCode.InternalServerError };
            response.Headers[HttpResponseHeader.ContentType] = "application/json";
            fault.Properties.Add(HttpResponseMessageProperty.Name, response);
        }
    }

    /// <summary>
    /// Hands every request body to the operation as it is (the services read their JSON from the body stream).
    /// </summary>
    public class RawContentTypeMapper : WebContentTypeMapper
    {
        public override WebContentFormat GetMessageFormatForContentType(string contentType)
        {
            return WebContentFormat.Raw;
        }
    }
}
