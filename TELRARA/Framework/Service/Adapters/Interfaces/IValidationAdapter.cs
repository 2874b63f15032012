namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    using TELRARA.Framework.Service.Adapters.Validation;
    using TELRARA.Framework.Security;

    /// <summary>
    /// Validation adapter interface
    /// </summary>
    public interface IValidationAdapter
    {
        /// <summary>
        /// Validate object.
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Domain</param>
        /// <param name="versionCode">Version code</param>
        /// <param name="context">Validation context</param>
        /// <returns>Validation information</returns>
        ValidationInfo Validate(SecurityToken token, string domain, string versionCode, ValidationContext context);
    }
}
