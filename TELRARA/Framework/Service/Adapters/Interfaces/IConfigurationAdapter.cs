using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    /// <summary>
    /// Interface for a configuration adapter
    /// </summary>
    public interface IConfigurationAdapter
    {
        /// <summary>
        /// Obtiene la configuracion para una clave
        /// </summary>
        /// <param name="key">key</param>
        /// <returns>valor configurado</returns>
        object GetConfiguration(string key);
    }

    /// <summary>
    /// Interface for a configuration adapter provider
    /// </summary>
    public interface IConfigurationAdapterProvider
    {
        /// <summary>
        /// Crea un configuration adapter
        /// </summary>
        /// <returns>configuration adapter</returns>
        IConfigurationAdapter CreateConfigurationAdapter();
    }
}
