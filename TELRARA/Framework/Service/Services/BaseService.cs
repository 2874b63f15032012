using System;
using Common.Logging;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using Braverex.Localization.Common;
using TELRARA.Framework.Security;

namespace TELRARA.Framework.Service.Services
{
    /// <summary>
    /// Base service. Provides basic service definition for all services. Incapsulates utility methods such as configuration adapter, and logger.
    /// </summary>
    public class BaseService
    {
        /// <summary>
        /// The logger is static and named after BaseService, so every subclass logs under
        /// BaseService's name rather than its own.
        /// </summary>
        private static readonly ILog loggerField = LogManager.GetLogger(typeof (BaseService));
        private static readonly object loggerLock = new object();

        /// <summary>
        /// Logger.
        /// </summary>
        protected ILog Logger {
            get { lock (loggerLock) { return loggerField; } }
        }

        private IConfigurationAdapter configurationAdapter;

        /// <summary>
        /// Configuration adapter.
        /// </summary>
        protected IConfigurationAdapter ConfigurationAdapter {
            get { return configurationAdapter; }
            set { configurationAdapter = value; }
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configurationAdapter">Configuration adapter to initialize with.</param>
        public BaseService(IConfigurationAdapter  configurationAdapter)
        {
            // A null adapter is rejected at construction. Subclasses can therefore use
            // ConfigurationAdapter without checking it, unless something later assigns null
            // through the setter.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

            ConfigurationAdapter = configurationAdapter;
        }

        /// <summary>
        /// Validates specified domain.
        /// </summary>
        /// <param name="domain">Domain to validate.</param>
        protected virtual void ValidateDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
        }

        /// <summary>
        /// Returns instance of configuration adapter.
        /// </summary>
        /// <returns>Configuration adapter.</returns>
        protected virtual IConfigurationAdapter GetConfigurationAdapter()
        {
            return ConfigurationAdapter;
        }

        /// <summary>
        /// Returns administration domain of tenant specified in provided security token.
        /// </summary>
        /// <param name="token">Authentication/authorization token.</param>
        /// <returns>Administration domain name.</returns>        
        protected virtual string GetSystemDomain(SecurityToken token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");

            return token.SystemDomain;
        }

        /// <summary>
        /// Returns tenant specified in provided security token.
        /// </summary>
        /// <param name="token">Authentication/authorization token.</param>
        /// <returns>Tenant name.</returns>        
        protected virtual string GetTenant(SecurityToken token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");

            return token.Tenant;
        }        

        /// <summary>
        /// Validates provided token.
        /// </summary>
        /// <param name="token">Authentication/authorization token.</param>        
        protected virtual void ValidateToken(SecurityToken token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
        }

        /// <summary>
        /// Marks the beginning of a method execution. Creates a value that has to be passed to the LogElapsedTime
        /// method at the end of the method execution.
        /// </summary>
        /// <param name="method">The full name of the method.</param>
        /// <returns>Time mark.</returns>
        protected DateTime GetStartMark(string method)
        {
            // Pass the returned mark unchanged to LogElapsedTime at the end of the same method.
            // The mark uses local DateTime.Now, and so does the subtraction there.
            LogHelper.Debug(Logger, LocManager.LogsDebug.D2200008, method);

            return DateTime.Now;
        }

        /// <summary>
        /// Should be called at the end of a method. Logs the time it took the method to execute.
        /// </summary>
        /// <param name="method">The full name of the method.</param>
        /// <param name="startMark">The time mark returned by the GetStartMark method.</param>
        protected void LogElapsedTime(string method, DateTime startMark)
        {
            // TotalSeconds is fractional. A call that took 1500 ms logs as 1.5.
            TimeSpan duration = DateTime.Now.Subtract(startMark);
            LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D2200009, method, duration.TotalSeconds));
        }

        /// <summary>
        /// Default exception handler for service calls. Should be applied to all exceptions before rethrow or logging.
        /// </summary>
        /// <param name="e">Exception to handle</param>
        protected virtual void HandleException(Exception e)
        {
        }
    }
}
