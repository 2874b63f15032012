/*
 * Factory behind IAuthorizationServiceProvider that keeps one authorization adapter provider,
 * null-checked in the constructor. Create returns a new AuthorizationService, typed as
 * IAuthorizationService, for each configuration adapter it is given.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Services;

namespace TELRARA.Security.Services
{
  public class AuthorizationServiceProvider : IAuthorizationServiceProvider
  {
    private IAuthorizationAdapterProvider adapterProviderField;

    internal IAuthorizationAdapterProvider AuthorizationAdapterProvider
    {
      get
      {
        return this.adapterProviderField;
      }
      set
      {
        this.adapterProviderField = value;
      }
    }

    public AuthorizationServiceProvider(IAuthorizationAdapterProvider authorizationAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(authorizationAdapterProvider, "authorizationAdapterProvider");
      this.AuthorizationAdapterProvider = authorizationAdapterProvider;
    }

    /// <summary>
    /// Each call builds a separate service, and all of them share the provider stored here. A null
    /// configuration adapter throws first.
    /// </summary>
    public IAuthorizationService Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      return (IAuthorizationService) new AuthorizationService(configurationAdapter, this.AuthorizationAdapterProvider);
    }
  }
}
