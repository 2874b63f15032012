using System.Configuration;
using System.IO;
using System.Reflection;
using log4net.Util;

namespace TELRARA.Framework.Service.Logging
{
    /// <summary>
    /// pattern converter to replace value from configuration
    /// </summary>
    public sealed class ApplicationNamePatternConverter : PatternConverter
    {
        #region Public methods

        /// <summary>
        /// Converts the pattern to the value of  element from configuration
        /// </summary>
        /// <param name="writer">The <see cref="StringWriter"/> that converted pattern is written to.</param>
        /// <param name="loggingEvent">The event being logged.</param>
        protected override void Convert(TextWriter writer, object loggingEvent)
        {
            // Fallback order is the ApplicationName setting, then the entry assembly name, then
            // this constant. An empty setting counts as absent.
            string result = "Generic";

            string appNameFromConfig =
                ConfigurationManager.AppSettings["ApplicationName"];

            if (!string.IsNullOrEmpty(appNameFromConfig))
            {
                result = appNameFromConfig;
            }
            else if (Assembly.GetEntryAssembly() != null)
            {
                result = Assembly.GetEntryAssembly().GetName().Name;
            }

            writer.Write(result);
        }

        #endregion
    }
}
