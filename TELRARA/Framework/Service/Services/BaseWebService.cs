using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Channels;
using System.ServiceModel.Web;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using System.Xml.Linq;

using TELRARA.Framework.Service.FaulContracts;
using TELRARA.Framework.Service.Messages;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using TELRARA.Framework.Service.FaultContracts;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Service.Domain;

using Common.Logging;
using LocManager = Braverex.Localization.Common.LocManager;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace TELRARA.Framework.Service.Services
{
    /// <summary>
    /// Clase Base para Servicios Web
    /// </summary>
    public class BaseWebService
    {
        private const string PackageRelationshipType = "http://schemas.microsoft.com/opc/2006/sample/document";
        private const string ResourceRelationshipType = "http://schemas.microsoft.com/opc/2006/sample/required-resource";

        /// <summary>
        /// Logger para BaseWebService
        /// </summary>
        protected static readonly ILog logger =
            LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Logger
        /// </summary>
        protected static ILog Logger
        {
            get { return logger; }
        }

        /// <summary>
        /// Contrato Opcional para Validar la request y el contrato para envolver respuesta
        /// </summary>
        /// <param name="request"></param>
        protected virtual void ValidateRequest(ServiceRequest request)
        {
            // A missing request is reported as an UnhandledFaultDetail fault, not as a plain
            // argument exception.
            if (request == null)
            {
                UnhandledFaultDetail faultContract = new UnhandledFaultDetail("Request can't be null");
                throw new FaultException<UnhandledFaultDetail>(faultContract);
            }
        }

        /// <summary>
        /// Validar el security token
        /// </summary>
        /// <param name="token">Security Token</param>
        protected virtual void ValidateToken(SecurityToken token)
        {
            // A null token is reported with InvalidTokenFaultDetail, so clients can tell it apart
            // from unhandled faults.
            if (token == null)
            {
                InvalidTokenFaultDetail faultContract = new InvalidTokenFaultDetail("Token can't be null");
                throw new FaultException<InvalidTokenFaultDetail>(faultContract);
            }
        }

        /// <summary>
        /// Validar el security token
        /// </summary>
        /// <param name="token">Security Token</param>
        protected virtual void ValidateToken(string token)
        {
            // This overload relies on ValidationHelper and does not build a FaultException itself,
            // unlike the SecurityToken overload.
            ValidationHelper.ValidateNotNullString(token, "token");
        }

        /// <summary>
        /// Validar la domain
        /// </summary>
        /// <param name="domain">domain</param>
        protected virtual void ValidateDomain(string domain)
        {
            // Empty strings are rejected as well as null, although the message mentions only null.
            if (string.IsNullOrEmpty(domain))
            {
                InvalidDomainFaultDetail faultContract = new InvalidDomainFaultDetail("Domain can't be null");
                throw new FaultException<InvalidDomainFaultDetail>(faultContract);
            }
        }

        /// <summary>
        /// Validar el tenant
        /// </summary>
        /// <param name="tenant">tenant</param>
        protected virtual void ValidateTenant(string tenant)
        {
            // A missing or empty tenant is reported with InvalidTokenFaultDetail, not a domain
            // fault.
            if (string.IsNullOrEmpty(tenant))
            {
                InvalidTokenFaultDetail faultContract = new InvalidTokenFaultDetail("Tenant can't be null");
                throw new FaultException<InvalidTokenFaultDetail>(faultContract);
            }
        }

        /// <summary>
        /// Obtener el System Domain del Security Token
        /// </summary> 
        /// <param name="token">Security Token</param>
        /// <returns>System Domain</returns>
        protected virtual string GetSystemDomainFromToken(SecurityToken token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");

            return token.SystemDomain;
        }

        /// <summary>
        /// Obtener el tenant del Security Token
        /// </summary> 
        /// <param name="token">Security Token</param>
        /// <returns>tenant</returns>
        protected virtual string GetTenantFromToken(SecurityToken token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");

            return token.Tenant;
        }

        /// <summary>
        /// Manejo de las excepciones para devolver un contrato Fault
        /// </summary>
        /// <param name="e">exception</param>
        protected virtual void HandleException(Exception e)
        {
            // Logging must come first because DoHandleException always throws, so nothing after it
            // runs.
            this.LogException(e);
            DoHandleException(e);
        }

        /// <summary>
        /// Manejo de las excepciones para devolver un contrato Fault
        /// </summary>
        /// <param name="e">exception</param>
        protected virtual void DoHandleException(Exception e)
        {
            // A FaultException is rethrown as it is, so typed faults raised by the Validate
            // methods keep their detail. Any other exception is wrapped, and only its message goes
            // to the client.
            if (e is FaultException)
            {
                throw e;
            }
            else
            {
                UnhandledFaultDetail faultContract = new UnhandledFaultDetail(e.Message);
                throw new FaultException<UnhandledFaultDetail>(faultContract, e.Message);
            }
        }

        /// <summary>
        /// Loguea la excepción
        /// </summary>
        /// <param name="e">exception</param>
        protected virtual void LogException(Exception e)
        {
            // The full exception text, including the stack trace, goes to the error log. The bare
            // message is logged again as a warning.
            LogHelper.Error(Logger, string.Format(LocManager.LogsError.E9990004, e.ToString()));
            LogHelper.Warn(Logger, e.Message);
        }

        /// <summary>
        /// Manejo de las excepciones para devolver un objeto ServiceResponse con la estructura necesaria para llamados http
        /// </summary>
        /// <param name="e">exception</param>
        protected virtual ServiceResponse HandleExceptionJson(Exception e)
        {
            // This method never throws. It always answers with code 500 and the exception message.
            this.LogException(e);
            ServiceResponse response = new ServiceResponse();
            response.ErrorCode = 500;
            response.ErrorMessage = e.Message;
            return response;
        }

        /// <summary>
        /// Manejo de las excepciones del Stream para devolver un UnknownFault generico
        /// </summary>
        /// <param name="e">exception</param>
        protected virtual Stream ProcessExceptionJsonStream(Exception e)
        {
            ServiceResponse response = this.HandleExceptionJson(e);
            // The base HandleExceptionJson never returns null, so the rethrow is reached only when
            // an override returns null.
            if (response != null)
            {
                return this.SendRequestToJsonStream(response);
            }
            else
            {
                throw e;
            }
        }

        /// <summary>
        /// Envía el request como Stream
        /// </summary>
        /// <param name="o">objeto a responder</param>
        /// <returns>stream response</returns>
        protected virtual Stream SendRequestToJsonStream(object o)
        {
            // WebOperationContext.Current must be set, so these Send helpers work only inside a
            // WCF web operation.
            ValidationHelper.ValidateNotNullObject(o, "obj");
            string result = JsonHelper.SerializeToJson(o);

            // Every occurrence of SYS_EMPTY_ARRAY is removed from the serialized text, wherever it
            // appears, including inside string values.
            result = result.Replace("SYS_EMPTY_ARRAY", string.Empty);
            byte[] resultBytes = Encoding.UTF8.GetBytes(result);

            // The whole response body is written to the debug log.
            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200010, result));

            // Set to return the actual content
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
            // A MemoryStream over the byte array starts at position 0, so the host sends the whole
            // body.
            return new MemoryStream(resultBytes);
        }

        /// <summary>
        /// Envía el request como Stream
        /// </summary>
        /// <param name="str">texto a responder</param>
        /// <returns>stream response</returns>
        protected virtual Stream SendStringToJsonStream(string str)
        {
            // A null string produces an empty body, while the log line still shows the original
            // value.
            byte[] resultBytes = Encoding.UTF8.GetBytes(str ?? string.Empty);
            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200010, str));

            // Set to return the actual content
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
            return new MemoryStream(resultBytes);
        }

        /// <summary>
        /// Envía el request como Stream, serializando también los nombres de tipos
        /// </summary>
        /// <param name="o">objeto a responder</param>
        /// <returns>stream response</returns>
        protected virtual Stream SendRequestToJsonStreamWithTypesSerialization(object o)
        {
            ValidationHelper.ValidateNotNullObject(o, "obj");
            // Type names are included in the JSON. Unlike SendRequestToJsonStream, the
            // SYS_EMPTY_ARRAY marker is not removed here.
            string result = JsonHelper.SerializeToJsonWithTypeNames(o);

            byte[] resultBytes = Encoding.UTF8.GetBytes(result);
            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200010, result));

            // Set to return the actual content
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
            return new MemoryStream(resultBytes);
        }

        /// <summary>
        /// Envía el request como Stream
        /// </summary>
        /// <param name="o">objeto a responder</param>
        /// <returns>stream response</returns>
        protected virtual Stream SendByteArrayRequestToStream(byte[] o)
        {
            // The bytes are sent unchanged but are always labeled application/json, whatever they
            // contain.
            ValidationHelper.ValidateNotNullObject(o, "obj");
            // Set to return the actual content
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/json";
            return new MemoryStream(o);
        }

        /// <summary>
        /// Envía el request como Stream (Xml)
        /// </summary>
        /// <param name="ds">response</param>
        /// <returns>stream Xml response</returns>
        protected virtual Stream SendRequestToXmlStream(XDocument ds)
        {
            StringBuilder sb = new StringBuilder();
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            settings.Indent = false;

            // Utf8StringWriter makes the XML declaration say utf-8 rather than the UTF-16 that a
            // plain StringWriter reports. This matches the UTF-8 bytes produced below.
            using (XmlWriter writer = XmlWriter.Create(new Utf8StringWriter(sb), settings))
            {
                ds.WriteTo(writer);
            }

            // The marker is removed after the XML is fully written, so it disappears from element
            // text and attribute values alike.
            sb = sb.Replace("SYS_EMPTY_ARRAY", string.Empty);
            byte[] resultBytes = Encoding.UTF8.GetBytes(sb.ToString());

            // Set to return the actual content
            WebOperationContext.Current.OutgoingResponse.ContentType = "application/xml";
            return new MemoryStream(resultBytes);
        }

        /// <summary>
        /// Envía el request como Stream (Texto plano)
        /// </summary>
        /// <param name="text">Texto plano</param>
        /// <returns>Stream response</returns>
        protected virtual Stream SendRequestToTextFileStream(string text, string attachmentFileName)
        {
            // text must not be null, because Encoding.GetBytes throws ArgumentNullException for a
            // null string.
            byte[] resultBytes = Encoding.UTF8.GetBytes(text);

            // Set to return the actual content
            WebOperationContext.Current.OutgoingResponse.ContentType = "text/plain";
            // attachmentFileName is appended as it is, so it becomes part of the header value.
            WebOperationContext.Current.OutgoingResponse.Headers.Add("Content-Disposition", "attachment;filename=" + attachmentFileName);
            return new MemoryStream(resultBytes);
        }

        /// <summary>
        /// Obtener los parámetros desde el stream y devolver el tipo de datos correcto
        /// </summary>
        /// <param name="stream">stream</param>
        /// <returns>tipo de datos</returns>
        protected virtual T GetParamsFromStream<T>(Stream stream)
        {
            // Disposing the reader also closes the request stream, so the body can be read only
            // once per request.
            using (StreamReader r = new StreamReader(stream))
            {
                string json = r.ReadToEnd();
                return JsonHelper.Deserialize<T>(json);
            }
        }

        /// <summary>
        /// Obtener los parámetros desde el stream y devolver el tipo de datos correcto
        /// En caso que sea vacío devuelve null como default
        /// </summary>
        /// <param name="stream">stream</param>
        /// <returns>tipo de datos</returns>
        protected virtual T GetParamsFromStreamOrDefault<T>(Stream stream)
        {
            using (StreamReader r = new StreamReader(stream))
            {
                string json = r.ReadToEnd();
                // An empty body returns default(T), which is null for reference types and 0 for
                // numbers, instead of calling the deserializer.
                if (String.IsNullOrEmpty(json))
                {
                    return default(T);
                }
                return JsonHelper.Deserialize<T>(json);
            }
        }
        /// <summary>
        /// Rescatar los parámetros enviados por POST en un arreglo de strings
        /// </summary>
        /// <param name="stream">El stream enviado en el body del request</param>
        /// <param name="parameters">El arreglo de strings en donde los parámetros serán almacenados</param>
        protected virtual void GetParamsFromParametersStream(Stream stream, out ParameterCollection parameters)
        {
            string versionCode;
            GetParamsFromParametersStream(stream, out parameters, out versionCode);
        }

        /// <summary>
        /// Rescatar los parámetros enviados por POST en un arreglo de strings y rescata la versión del programa que está corriendo en el cliente
        /// </summary>
        /// <param name="stream">El stream enviado en el body del request</param>
        /// <param name="parameters">El arreglo de strings en donde los parámetros serán almacenados</param>
        /// <param name="versionCode">Versión del programa que esta llamando al ws</param>
        protected virtual void GetParamsFromParametersStream(Stream stream, out ParameterCollection parameters, out string versionCode)
        {
            // Incluimos los parámetros de la Url
            NameValueCollection joinCol = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            // Query-string parameters are added first and body parameters after them. All query
            // values are typed as text.
            parameters = new ParameterCollection();
            parameters.AddRange(joinCol.Keys.Cast<string>().Select(key => new Parameter(key, ParameterType.btype_text, System.Data.ParameterDirection.Input, joinCol[key])));

            // Incluimos los parámetros del Post
            using (StreamReader r = new StreamReader(stream))
            {
                string parametersJson = r.ReadToEnd();
                LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200011, parametersJson));

                var executeRequest = JsonHelper.Deserialize<ExecuteRequestREST>(parametersJson);
                // OJO!!!!! Nunca hacer parameters = executeRequest.Parameters... xq esto cambia la referencia de lo que devolvemos, y
                // y el AddRange no actua como debe.
                parameters.AddRange(executeRequest.Parameters);

                // versionCode comes only from the JSON body, never from the query string.
                versionCode = executeRequest.VersionCode;
            }

            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200012, parameters.Count));
        }

        /// <summary>
        /// Rescatar los parámetros enviados por POST en un arreglo de strings
        /// Formato ingresado como tuplas del estilo [CODIGO_PARAM]=[VALOR_PARAM]&amp;[CODIGO_PARAM2]=[VALOR_PARAM2] y así mediante
        /// </summary>
        /// <param name="stream">El stream enviado en el body del request</param>
        /// <param name="parameters">El arreglo de strings en donde los parámetros serán almacenados</param>
        protected virtual void GetParamsFromStream(Stream stream, out ParameterCollection parameters)
        {
            // Incluimos los parámetros de la Url
            NameValueCollection joinCol = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            parameters = new ParameterCollection();
            parameters.AddRange(joinCol.Keys.Cast<string>().Select(key => new Parameter(key, ParameterType.btype_text, System.Data.ParameterDirection.Input, joinCol[key])));

            // Incluimos los parámetros del Post
            using (StreamReader r = new StreamReader(stream))
            {
                string parametersString = r.ReadToEnd();
                LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200011, parametersString));

                // The body is parsed as key=value pairs joined by '&', and every value is added as
                // a text input parameter after the query parameters.
                var parametersDictionary = WebHelper.ParseQueryStringToDictionary(parametersString);

                foreach (string key in parametersDictionary.Keys)
                {
                    parameters.Add(new Parameter(key, ParameterType.btype_text, System.Data.ParameterDirection.Input, parametersDictionary[key]));
                }
            }

            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200012, parameters.Count));
        }

        /// <summary>
        /// Rescatar los parámetros enviados por POST en un arreglo de strings
        /// Formato ingresado como tuplas del estilo [CODIGO_PARAM]=[VALOR_PARAM]&amp;[CODIGO_PARAM2]=[VALOR_PARAM2] y así mediante
        /// </summary>
        /// <param name="stream">El stream enviado en el body del request</param>
        /// <param name="parameters">El arreglo de strings en donde los parámetros serán almacenados</param>
        protected virtual void GetParamsFromStream(Stream stream, out Dictionary<string, string> parameters)
        {
            // Query values are stored first and body values second, so a body value overwrites a
            // query value with the same key.
            parameters = new Dictionary<string, string>();

            // Incluimos los parámetros de la Url
            NameValueCollection col = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            foreach (string key in col.Keys)
            {
                parameters[key] = col[key];                
            }

            // Incluimos los parámetros del Post
            using (StreamReader r = new StreamReader(stream))
            {
                string parametersString = r.ReadToEnd();
                LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200011, parametersString));

                var postParameters = WebHelper.ParseQueryStringToDictionary(parametersString);
                foreach(string key in postParameters.Keys)
                {
                     parameters[key] = postParameters[key];
                }                
            }

            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200012, parameters.Count));
        }

        /// <summary>
        /// Get parameters from url
        /// </summary>
        /// <param name="parameters">The output parameters</param>
        protected virtual void GetParamsFromContext(out ParameterCollection parameters)
        {
            // Only the query string is read here; the request body is left untouched.
            parameters = new ParameterCollection();
            NameValueCollection col = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            parameters.AddRange(col.Keys.Cast<string>().Select(key => new Parameter(key, ParameterType.btype_text, System.Data.ParameterDirection.Input, col[key])));
        }

        private static readonly Regex regexDate = new Regex(@"""(\d{4})-(\d{2})-(\d{2})T(\d{2}):(\d{2}):(\d{2})[+-](\d{2}):(\d{2})""");

        /// <summary>
        /// Reports UTF-8 as its Encoding so that XmlWriter writes encoding="utf-8" in the
        /// declaration.
        /// </summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public Utf8StringWriter(StringBuilder sb) : base(sb) { }

            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        /// <summary>
        /// Determina si el key está entre los QueryParameters o en los ValueQueryVariables del servicio
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>indica si el key está entre los parámetros</returns>
        protected virtual bool IsInBoundVariables(string key)
        {
            ValidationHelper.ValidateNotNullString(key, "key");
            // The template and the probe are both lower-cased, so the match ignores case. For a
            // template "items?id={itemId}" and key "ID", the probe "id={itemid}" matches.
            string template = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.Template.ToString().ToLower();

            foreach (string s in WebOperationContext.Current.IncomingRequest.UriTemplateMatch.Template.QueryValueVariableNames)
            {
                // The doubled braces produce literal braces. With key "id" and variable "x", the
                // format gives "id={x}".
                if (template.Contains(string.Format("{0}={{{1}}}", key, s).ToLower()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Obtener el Security Token
        /// </summary> 
        /// <param name="token">Security Token</param>
        /// <returns>Security Token</returns>
        protected virtual SecurityToken GetTokenFromString(string token)
        {
            ValidationHelper.ValidateNotNullString(token, "token");
            return SecurityToken.GetSecurityTokenFromString(token);
        }

        /// <summary>
        /// Obtener el System Domain del Security Token
        /// </summary> 
        /// <param name="token">Security Token</param>
        /// <returns>System Domain</returns>
        protected virtual string GetSystemDomain(SecurityToken token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            return token.SystemDomain;
        }

        /// <summary>
        /// Use this method in order to handle any http OPTIONS request at the begining of your service webMethod
        /// </summary>
        /// <returns></returns>
        protected virtual bool HandleHttpOptionsRequest()
        {
            // For a preflight OPTIONS request, only a wildcard Access-Control-Allow-Origin header
            // is added. The caller should return at once when this method returns true; other
            // methods get no CORS header from here.
            if (WebOperationContext.Current.IncomingRequest.Method == "OPTIONS")
            {
                WebOperationContext.Current.OutgoingResponse.Headers.Add("Access-Control-Allow-Origin", "*");
                return true;
            }

            return false;
        }

        /// <summary>
        /// Log all query parameters of this web service
        /// </summary>
        protected virtual void LogQueryParameters()
        {
            List<string> listOfParameters = new List<string>();
            NameValueCollection col = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.QueryParameters;
            // Without query parameters, nothing is logged.
            if (col != null)
            {
                listOfParameters.AddRange(col.Keys.Cast<string>().Select(key => string.Format("{0}={1}", key, col[key])));
                LogHelper.Debug(Logger, LocManager.LogsDebug.D2200013, string.Join("&", listOfParameters.ToArray()));
            }
        }

        /// <summary>
        /// Permite deserializar el body como objeto REST
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream"></param>
        /// <returns></returns>
        public T DeserializeRequest<T>(Stream stream)
        {
            ValidationHelper.ValidateNotNullObject(stream, "stream");

            // Incluimos los parámetros del Post
            using (StreamReader r = new StreamReader(stream))
            {
                string parametersJson = r.ReadToEnd();
                // URL-decoding runs before parsing. '+' becomes a space and %XX sequences inside
                // JSON values are decoded too, so raw JSON bodies should use
                // DeserializeWithoutDecodeRequest.
                parametersJson = HttpUtility.UrlDecode(parametersJson);
                LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D9990001, parametersJson));
                // This call uses Newtonsoft's JsonConvert directly rather than JsonHelper, unlike
                // the GetParams methods.
                return JsonConvert.DeserializeObject<T>(parametersJson);
            }
        }

        /// <summary>
        /// Permite deserializar el body como objeto REST sin decodificar
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="stream"></param>
        /// <returns></returns>
        public T DeserializeWithoutDecodeRequest<T>(Stream stream)
        {
            ValidationHelper.ValidateNotNullObject(stream, "stream");

            // Incluimos los parámetros del Post
            using (StreamReader r = new StreamReader(stream))
            {
                string parametersJson = r.ReadToEnd();
                LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D9990001, parametersJson));
                // The body is parsed exactly as received, so '+' and %XX sequences stay in the
                // values.
                return JsonConvert.DeserializeObject<T>(parametersJson);
            }
        }
    }
}
