using System;
using System.Linq;
using System.Reflection;

using Newtonsoft.Json.Linq;

using Spring.Objects.Factory;

using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Spring;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.TenantRegistry.Common.Adapters.Interfaces;

namespace TELRARA.Host.Services
{
    /// <summary>
    /// Calls a public method of a service by name, with its arguments taken by parameter name from a JSON object.
    /// </summary>
    public static class ServiceInvoker
    {
        /// <summary>
        /// Creates the service of the Spring object <paramref name="providerName"/> for the configuration of <paramref name="domain"/>.
        /// </summary>
        public static object CreateService(string providerName, string domain)
        {
            ValidationHelper.ValidateNotNullString(providerName, "providerName");

            object provider = SpringApplicationContext.Resolve(providerName);
            IConfigurationAdapter configuration = GetConfiguration(domain);
            MethodInfo create = provider.GetType().GetMethod("Create", new[] { typeof(IConfigurationAdapter) });
            return create == null ? provider : create.Invoke(provider, new object[] { configuration });
        }

        /// <summary>
        /// Creates the service "{service}Service" when <paramref name="services"/> names it; other services are unknown.
        /// </summary>
        public static object CreateService(string[] services, string service, string domain)
        {
            if (!services.Contains(service))
            {
                throw new NoSuchObjectDefinitionException(service + "Service");
            }

            return CreateService(service + "Service", domain);
        }

        public static IConfigurationAdapter GetConfiguration(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return SpringApplicationContext.Resolve<ITenantRegistryConfigurationAdapterProvider>("tenantRegistryConfigurationAdapter").CreateInstallationByDomain(domain);
        }

        public static ISessionAdapter GetSessionAdapter(string domain)
        {
            return SpringApplicationContext.Resolve<ISessionAdapterProvider>("sessionAdapterProvider").CreateSessionAdapter(GetConfiguration(domain));
        }

        /// <summary>
        /// Fails unless the session of the token is open; keeps it open.
        /// </summary>
        public static void ValidateSession(SecurityToken token)
        {
            GetSessionAdapter(token.Tenant).ValidateSession(token.Tenant, token.Sid, DateTime.Now);
        }

        /// <summary>
        /// Runs the method; returns an object with its result under "Result" and each out parameter under its name.
        /// </summary>
        public static JObject Invoke(object service, string methodName, JObject arguments, params object[] given)
        {
            ValidationHelper.ValidateNotNullObject(service, "service");
            ValidationHelper.ValidateNotNullString(methodName, "methodName");
            arguments = arguments ?? new JObject();

            // The overload that takes every argument given, with the fewest parameters left to their defaults.
            MethodInfo method = service.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .Where(m => string.Equals(m.Name, methodName, StringComparison.OrdinalIgnoreCase) && m.DeclaringType != typeof(object))
                .Where(m => arguments.Properties().All(a => m.GetParameters().Any(p => p.Name == a.Name)))
                .OrderBy(m => m.GetParameters().Count(p => !p.IsOut && arguments[p.Name] == null && !given.Any(g => p.ParameterType.IsInstanceOfType(g))))
                .FirstOrDefault();
            if (method == null)
            {
                throw new MissingMethodException(service.GetType().Name, methodName);
            }

            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                ParameterInfo p = parameters[i];
                Type type = p.ParameterType.IsByRef ? p.ParameterType.GetElementType() : p.ParameterType;
                if (arguments[p.Name] != null)
                {
                    values[i] = arguments[p.Name].ToObject(type);
                }
                else if (!p.IsOut)
                {
                    values[i] = given.FirstOrDefault(g => type.IsInstanceOfType(g))
                        ?? (p.IsOptional ? p.DefaultValue : type.IsValueType ? Activator.CreateInstance(type) : null);
                }
            }

            object result;
            try
            {
                result = method.Invoke(service, values);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }

            var response = new JObject { ["Result"] = result == null ? JValue.CreateNull() : JToken.FromObject(result) };
            for (int i = 0; i < parameters.Length; i++)
            {
                if (parameters[i].ParameterType.IsByRef)
                {
                    response[parameters[i].Name] = values[i] == null ? JValue.CreateNull() : JToken.FromObject(values[i]);
                }
            }

            return response;
        }
    }
}
