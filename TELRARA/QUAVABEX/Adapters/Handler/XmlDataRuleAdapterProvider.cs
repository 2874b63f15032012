using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Creates a XmlDataRuleAdapter instance with the right configuration.
    /// </summary>
    public class XmlDataRuleAdapterProvider : ICommandAdapterProvider
    {
        /// <summary>
        /// Creates a XmlDataRuleAdapter instance with the right configuration
        /// </summary>
        /// <param name="configurationAdapter">Configuration object</param>
        /// <returns>A XmlDataRuleAdapter instance</returns>
        public ICommandAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            // The configuration is only checked for null. No keys are read from it.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

            // Each call returns a new adapter with a new, empty configuration.
            return new XmlDataRuleAdapter(new XmlDataRuleConfiguration());
        }
    }
}
