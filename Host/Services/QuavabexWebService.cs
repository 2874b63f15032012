/*
 * Exposes the QUAVABEX data services over POST. Execute checks the token and domain, reads the
 * command's parameters and version code from the body, and runs the command on the domain's
 * "dataService". Invoke calls any public method of the "data" or "fts" service by name through
 * ServiceInvoker, with its arguments taken from the JSON body and the security token filling any
 * SecurityToken parameter. Both answer with a JSON stream, and each catches its own failure and
 * returns it through ProcessExceptionJsonStream instead of throwing it.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

using Newtonsoft.Json.Linq;

using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Service.Services;
using TELRARA.QUAVABEX.Common.Services;

namespace TELRARA.Host.Services
{
    [ServiceContract]
    public interface IQuavabexWebService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "execute/{domain}/{command}?token={token}")]
        Stream Execute(string domain, string command, string token, Stream body);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "{service}/{method}?token={token}")]
        Stream Invoke(string service, string method, string token, Stream body);
    }

    /// <summary>
    /// The QUAVABEX data service over REST: a command executed with the parameters of the query string and of an
    /// ExecuteRequestREST body, and every public method of the data ("data") and full-text search ("fts") services.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class QuavabexWebService : TokenWebService, IQuavabexWebService
    {
        /// <summary>
        /// These are the only service names Invoke accepts. Each maps to the Spring object
        /// "{name}Service", for example "fts" to "ftsService"; any other name throws
        /// NoSuchObjectDefinitionException.
        /// </summary>
        private static readonly string[] Services = { "data", "fts" };

        public Stream Execute(string domain, string command, string token, Stream body)
        {
            try
            {
                ValidateToken(token);
                ValidateDomain(domain);
                SecurityToken securityToken = GetValidToken(token);
                ParameterCollection parameters;
                string versionCode;
                GetParamsFromParametersStream(body, out parameters, out versionCode);
                // Drops a body parameter named token, so that the command does not receive it as
                // one of its parameters.
                parameters.Remove(parameters.Find(x => x.Name == "token"));

                var dataService = (IDataService)ServiceInvoker.CreateService("dataService", domain);
                return SendRequestToJsonStream(dataService.Execute(securityToken, domain, versionCode, command, parameters));
            }
            catch (Exception e)
            {
                return ProcessExceptionJsonStream(e);
            }
        }

        public Stream Invoke(string service, string method, string token, Stream body)
        {
            try
            {
                SecurityToken securityToken = GetValidToken(token);
                // A null result, as for a body with no arguments, becomes an empty object, so the
                // method is chosen by name alone.
                JObject arguments = GetParamsFromStreamOrDefault<JObject>(body) ?? new JObject();
                // The domain comes from the body's "domain" member, or else from the token's
                // tenant. The member also stays in arguments, and ServiceInvoker only accepts an
                // overload with a parameter for every argument, so a method without a domain
                // parameter then fails with MissingMethodException.
                string domain = (string)arguments["domain"] ?? securityToken.Tenant;
                object target = ServiceInvoker.CreateService(Services, service, domain);
                return SendRequestToJsonStream(ServiceInvoker.Invoke(target, method, arguments, securityToken));
            }
            catch (Exception e)
            {
                return ProcessExceptionJsonStream(e);
            }
        }
    }
}
