namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    /// <summary>
    /// Database adapter provider
    /// </summary>
    public interface IDatabaseAdapterProvider
    {
        /// <summary>
        /// Create IDatabaseAdapter object
        /// </summary>
        /// <param name="config">Configuration adapter</param>
        /// <returns>IDatabaseAdapter</returns>                    
        IDatabaseAdapter Create(IConfigurationAdapter config);
    }
}
