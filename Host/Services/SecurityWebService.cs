/*
 * Exposes the Security services over REST. SignIn reads login, password and domain from the body
 * and runs the sign-in sequence. The domain service resolves the domain, looking it up by login
 * when none is given. The authentication service then checks the password, the session service
 * opens a session, and the administration service supplies the user and their access subjects.
 * Finally, the resulting token is persisted and returned as a string. SignOut closes the token's
 * session and deletes the token. Invoke calls a method of one of five named services through
 * ServiceInvoker. Every operation answers with a JSON stream, errors included.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

using Newtonsoft.Json.Linq;

using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Spring;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Services;
using TELRARA.Security.Exceptions;
using TELRARA.Security.Services;
using TELRARA.TenantRegistry.Common.Services;

namespace TELRARA.Host.Services
{
    [ServiceContract]
    public interface ISecurityWebService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "signin")]
        Stream SignIn(Stream body);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "signout?token={token}")]
        Stream SignOut(string token);

        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "{service}/{method}?token={token}")]
        Stream Invoke(string service, string method, string token, Stream body);
    }

    /// <summary>
    /// The Security services over REST: sign in, sign out, and every public method of the Security services called
    /// with a token ("administration", "authentication", "authorization", "domain", "session").
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall)]
    public class SecurityWebService : TokenWebService, ISecurityWebService
    {
        /// <summary>
        /// These are the service names Invoke accepts, each mapped to the Spring object
        /// "{name}Service", so "session" becomes "sessionService".
        /// </summary>
        private static readonly string[] Services = { "administration", "authentication", "authorization", "domain", "session" };

        public Stream SignIn(Stream body)
        {
            try
            {
                Dictionary<string, string> parameters;
                GetParamsFromStream(body, out parameters);
                string login, password, domain;
                // A key missing from the body leaves its variable null. A null login or password
                // fails validation in SignIn and becomes a SignInFailedException, while a null
                // domain makes SignIn find the domain from the login.
                parameters.TryGetValue("login", out login);
                parameters.TryGetValue("password", out password);
                parameters.TryGetValue("domain", out domain);
                return SendStringToJsonStream(SignIn(login, password, domain));
            }
            catch (Exception e)
            {
                return ProcessExceptionJsonStream(e);
            }
        }

        public Stream SignOut(string token)
        {
            try
            {
                SecurityToken securityToken = GetValidToken(token);
                // Any failure while closing the session or deleting the token becomes a
                // SignOutFailedException with the same message. A failure in GetValidToken,
                // outside this block, is reported as it is.
                try
                {
                    // The session is removed before the token is deleted, so if the removal
                    // throws, the token is not deleted.
                    ServiceInvoker.GetSessionAdapter(securityToken.Tenant).RemoveSession(securityToken.Tenant, securityToken.Sid);
                    securityToken.Delete();
                }
                catch (Exception e)
                {
                    throw new SignOutFailedException(e.Message, e);
                }

                // A successful sign-out answers {"Result": true}.
                return SendRequestToJsonStream(new JObject { ["Result"] = true });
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
                // Unlike QuavabexWebService.Invoke, the domain here is always the token's tenant.
                // The service is also created before the body is read, so an unknown service name
                // fails without reading the body.
                object target = ServiceInvoker.CreateService(Services, service, securityToken.Tenant);
                // A null result is allowed, because ServiceInvoker.Invoke replaces null arguments
                // with an empty object.
                JObject arguments = GetParamsFromStreamOrDefault<JObject>(body);
                return SendRequestToJsonStream(ServiceInvoker.Invoke(target, method, arguments, securityToken));
            }
            catch (Exception e)
            {
                return ProcessExceptionJsonStream(e);
            }
        }

        /// <summary>
        /// Authenticates the login in its domain, opens its session, and persists the token of the session with the
        /// login's access subjects. Returns the token's string.
        /// </summary>
        protected virtual string SignIn(string login, string password, string domain)
        {
            try
            {
                ValidationHelper.ValidateNotNullString(login, "login");
                ValidationHelper.ValidateNotNullString(password, "password");

                // With no domain given, the domain service is created for the configuration of the
                // "SystemDomain" setting and asked which domain owns the login. That same instance
                // also gives the login type below.
                var domainService = (IDomainService)ServiceInvoker.CreateService("domainService", string.IsNullOrEmpty(domain) ? ConfigurationManager.AppSettings["SystemDomain"] : domain);
                if (string.IsNullOrEmpty(domain))
                {
                    domain = domainService.GetDomainByLogin(login).Code;
                }

                // Validation runs after the lookup, so a domain found by login is checked as well.
                ValidateDomain(domain);
                LoginType loginType = domainService.GetLoginTypeByLogin(login);

                AuthToken authToken;
                var authenticationService = (AuthenticationService)ServiceInvoker.CreateService("authenticationService", domain);
                if (!authenticationService.IsAuthenticated(domain, login, password, loginType, out authToken))
                {
                    // Fixed text with no inner exception; the first catch below passes it on
                    // unchanged.
                    throw new SignInFailedException("Wrong login or password.", null);
                }

                DateTime now = DateTime.Now;
                DateTime expirationDate;
                var sessionService = (SessionService)ServiceInvoker.CreateService("sessionService", domain);
                // SessionExpiration is read with TimeSpan.Parse, so "00:30:00" gives thirty
                // minutes. If the setting is missing, Parse throws, and the last catch turns that
                // into a SignInFailedException. The session service fills in expirationDate.
                string sid = sessionService.CreateSession(domain, login, now, TimeSpan.Parse(ConfigurationManager.AppSettings["SessionExpiration"]), out expirationDate);

                var administrationService = (AdministrationService)ServiceInvoker.CreateService("administrationService", domain);
                UserInfo user = administrationService.GetUserByLogin(domain, login);
                AccessSubjectEntryCollection accessSubjects;
                administrationService.GetUserAccessSubjects(domain, login, out accessSubjects);

                var tenantRegistry = SpringApplicationContext.Resolve<ITenantRegistryServiceProvider>("tenantRegistryService").Create(ServiceInvoker.GetConfiguration(domain));
                // The token is keyed by the new session id. It carries the user's code and name,
                // the session's dates and the access subjects, and its SystemDomain comes from the
                // tenant registry of the domain's configuration.
                var token = new SecurityToken(sid, new SecurityTokenData
                {
                    Tenant = domain,
                    Login = login,
                    Code = user.Code,
                    Name = user.Name,
                    CreatedDate = now,
                    ExpirationDate = expirationDate,
                    SystemDomain = tenantRegistry.GetSystemDomain(domain),
                    AccessSubjectList = accessSubjects
                });
                // The token is persisted before its string is returned. Later calls pass that
                // string as token=, and GetValidToken turns it back into this token.
                token.Persist();
                return token.GetSecurityTokenAsString();
            }
            catch (SignInFailedException)
            {
                // This catch keeps a SignInFailedException as it is, so the catch below does not
                // wrap it a second time.
                throw;
            }
            catch (Exception e)
            {
                throw new SignInFailedException(e.Message, e);
            }
        }
    }
}
