namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    using TELRARA.Framework.Service.Content;
    using TELRARA.Framework.Security;

    /// <summary>
    /// Store adapter interface
    /// </summary>
    public interface IStoreAdapter
    {
        /// <summary>
        /// Gets the specified content
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Domain</param>
        /// <param name="url">URL</param>
        /// <returns>Raw content</returns>
        RawContent Get(SecurityToken token, string domain, string url);

        /// <summary>
        /// Put specified context to the underlying storage
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Domain</param>
        /// <param name="url">URL</param>
        /// <param name="content">Underlying content</param>
        void Put(SecurityToken token, string domain, string url, RawContent content);
    }    
}
