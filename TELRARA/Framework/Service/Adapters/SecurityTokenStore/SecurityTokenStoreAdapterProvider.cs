using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.FileStore;

namespace TELRARA.Framework.Service.Adapters.SecurityTokenStore
{
  /// <summary>
  /// Provides security token store adapter based on the file system.
  /// </summary>
  public class SecurityTokenStoreAdapterProvider : TemporaryFileStoreAdapterProvider, ISecurityTokenStoreAdapterProvider
  {
    #region constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SecurityTokenStoreAdapterProvider"/> class.
    /// </summary>
    /// <param name="baseDirectory">The base directory.</param>
    public SecurityTokenStoreAdapterProvider(string baseDirectory)
      : base(baseDirectory)
    {
    }

    #endregion

    #region ISecurityTokenStoreAdapterProvider Members

    /// <summary>
    /// Creates an instance of ISecurityTokenStoreAdapter.
    /// </summary>
    /// <returns></returns>
    public ISecurityTokenStoreAdapter Create()
    {
      // Each call returns a new adapter over the shared base directory. The sid is passed to each
      // Get, Save or DeleteSidFile call, not to the constructor.
      return new SecurityTokenStoreAdapter(BaseDirectory);
    }

    #endregion
  }
}
