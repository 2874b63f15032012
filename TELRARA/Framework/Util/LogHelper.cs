using Common.Logging;
using TELRARA.Framework.Security;
using LogicalThreadContext = log4net.LogicalThreadContext;
using log4net.Util;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Helper class for logging.
    /// </summary>
    public class LogHelper
    {
        /// <summary>
        /// The private constructor blocks instantiation because every member is static.
        /// </summary>
        private LogHelper()
        {
        }

        /// <summary>
	    /// Writes debug information to the log.
	    /// </summary>
	    public static void Debug(ILog log, string message)
        {
            // A null log is a no-op. The level check comes first, so nothing is written when the
            // level is off.
            if (log != null && log.IsDebugEnabled)
            {
                log.Debug(message);
            }
        }

        /// <summary>
	    /// Writes debug information with variables to the log
	    /// </summary>
	    public static void Debug(ILog log, string message, params object[] args)
        {
            if (log != null && log.IsDebugEnabled)
            {
                // string.Format runs only when Debug is enabled, so a malformed format string
                // throws only then. The other formatting overloads behave the same way for their
                // levels.
                log.Debug(string.Format(message, args));
            }
        }

        /// <summary>
	    /// Writes error information with variables to the log
	    /// </summary>
	    public static void Error(ILog log, string message, params object[] args)
        {
            if (log != null && log.IsErrorEnabled)
            {
                log.Error(string.Format(message, args));
            }
        }

        /// <summary>
	    /// Writes error information to the log
	    /// </summary>
	    public static void Error(ILog log, string message)
        {
            if (log != null && log.IsErrorEnabled)
            {
                log.Error(message);
            }
        }

        /// <summary>
	    /// Writes information to the log
	    /// </summary>
	    public static void Info(ILog log, string message, params object[] args)
        {
            if (log != null && log.IsInfoEnabled)
            {
                log.Info(string.Format(message, args));
            }
        }

        /// <summary>
	    /// Writes information to the log
	    /// </summary>
	    public static void Info(ILog log, string message)
        {
            if (log != null && log.IsInfoEnabled)
            {
                log.Info(message);
            }
        }

        /// <summary>
	    /// Writes warning to the log
	    /// </summary>
	    public static void Warn(ILog log, string message, params object[] args)
        {
            if (log != null && log.IsWarnEnabled)
            {
                log.Warn(string.Format(message, args));
            }
        }

        /// <summary>
	    /// Writes warning to the log
	    /// </summary>
	    public static void Warn(ILog log, string message)
        {
            if (log != null && log.IsWarnEnabled)
            {
                log.Warn(message);
            }
        }

        /// <summary>
	    /// Writes fatal to the log
	    /// </summary>
	    public static void Fatal(ILog log, string message, params object[] args)
        {
            if (log != null && log.IsFatalEnabled)
            {
                log.Fatal(string.Format(message, args));
            }
        }

        /// <summary>
	    /// Writes fatal to the log
	    /// </summary>
	    public static void Fatal(ILog log, string message)
        {
            if (log != null && log.IsFatalEnabled)
            {
                log.Fatal(message);
            }
        }

        /// <summary>
        /// Устанавливаем глобальные переменные
        /// </summary>
        public static void SetLogThreadContext(SecurityToken t)
        {
            // Values go into log4net's LogicalThreadContext, which follows the logical call
            // context rather than a single thread. t must not be null.
            LogicalThreadContext.Properties["sid"] = t.Sid;
            LogicalThreadContext.Properties["system_domain"] = t.SystemDomain;
        }

        /// <summary>
        /// Устанавливаем глобальные переменные
        /// </summary>
        public static void SetLogThreadContext(SecurityToken t, string domain)
        {
            SetLogThreadContext(t);
            // Sets or replaces the "domain" property for the current logical context.
            LogicalThreadContext.Properties["domain"] = domain;
        }

        public static void SetLogThreadContext2(SecurityToken t, string version)
        {
            SetLogThreadContext(t);
            // Adds "version" alongside sid and system_domain.
            LogicalThreadContext.Properties["version"] = version;
        }

        public static void SetLogThreadContext3(SecurityToken t, string environemnt)
        {
            SetLogThreadContext(t);
            // Uses the same "domain" key as SetLogThreadContext(t, domain), so whichever call runs
            // last sets the value.
            LogicalThreadContext.Properties["domain"] = environemnt;
        }
    }
}
