namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    /// <summary>
    /// Validation adapter provider
    /// </summary>
    public interface IValidationAdapterProvider
    {
        /// <summary>
        /// Create IValidationAdapter object
        /// </summary>
        /// <param name="config">Configuration adapter</param>
        /// <returns>IValidationAdapter</returns>                    
        IValidationAdapter Create(IConfigurationAdapter config);
    }
}
