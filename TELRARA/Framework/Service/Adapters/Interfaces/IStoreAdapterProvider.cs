namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    /// <summary>
    /// Store adapter provider
    /// </summary>
    public interface IStoreAdapterProvider
    {
        /// <summary>
        /// Create IStoreAdapter object
        /// </summary>
        /// <param name="config">Configuration adapter</param>
        /// <returns>IStoreAdapter</returns>                    
        IStoreAdapter Create(IConfigurationAdapter config);
    }
}
