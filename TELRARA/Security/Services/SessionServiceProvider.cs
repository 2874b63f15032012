/*
 * Factory that keeps one null-checked session adapter provider. Create builds a new SessionService
 * around it for each configuration adapter it is given, so services from one factory share the
 * provider.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Services
{
  public class SessionServiceProvider
  {
    private ISessionAdapterProvider sessionAdapterProviderField;

    internal ISessionAdapterProvider SessionAdapterProvider
    {
      get
      {
        return this.sessionAdapterProviderField;
      }
      set
      {
        this.sessionAdapterProviderField = value;
      }
    }

    public SessionServiceProvider(ISessionAdapterProvider sessionAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(sessionAdapterProvider, "sessionAdapterProvider");
      this.SessionAdapterProvider = sessionAdapterProvider;
    }

    /// <summary>
    /// Throws on a null configuration adapter before any service is built.
    /// </summary>
    public SessionService Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      return new SessionService(configurationAdapter, this.SessionAdapterProvider);
    }
  }
}
