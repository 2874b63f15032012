using System.Configuration;
using Spring.Context;
using Spring.Context.Support;
using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Tests
{
    /// <summary>
    /// Spring.Net framework nunit integration.
    /// </summary>
    public abstract class SpringContextFixture
    {
        /// <summary>
        /// Static, so one container is shared by every derived fixture in the AppDomain.
        /// </summary>
        private static IApplicationContext appContext;

        /// <summary>
        /// Spring.Net IoC container fabric. Should be used to get core class instances
        /// that are incapsulated by the container and check for container configuration
        /// before running tests.
        /// </summary>
        protected static IApplicationContext AppContext { get { return appContext; } set { appContext = value; } }

        /// <summary>
        /// Static constructor. Hides the instance IoC container constructor
        /// and provides singleton-like implementation of this class.
        /// </summary>
        static SpringContextFixture()
        {
            try
            {
                // The context is loaded once, from the application configuration. If this throws,
                // the exception surfaces as TypeInitializationException on first use of the
                // fixture, and the type stays unusable for the rest of the AppDomain.
                AppContext = ContextRegistry.GetContext();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns configuration adapter.
        /// </summary>
        /// <param name="domain">Domain key to initialize the adapter.</param>
        /// <returns>Configuration adapter.</returns>
        protected abstract IConfigurationAdapter GetConfigurationAdapter(string domain);

        /// <summary>
        /// Returns domain name that should be used for integration testing purpose.
        /// </summary>
        /// <returns>Default domain name.</returns>
        protected virtual string GetDefaultDomain()
        {
            string domainKey = "DefaultDomain";
            
            // When no app setting exists, the key itself, "DefaultDomain", is used as the domain
            // name.
            return ConfigurationManager.AppSettings[domainKey] ?? domainKey;
        }

        /// <summary>
        /// Returns domain specific code that is generated based on provided <paramref name="code"/>.
        /// </summary>
        /// <param name="code">Code to calculate domain specific value.</param>
        /// <returns>Domain specific code.</returns>
        protected virtual string GetDomainSpecificCode(string code)
        {
            // For example, domain "DefaultDomain" and code "ABC" give "DefaultDomain_ABC".
            return string.Format("{0}_{1}", GetDefaultDomain(), code);
        }
    }
}
