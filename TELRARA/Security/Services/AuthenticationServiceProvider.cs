/*
 * Factory that keeps one authentication adapter provider, null-checked in the constructor. Create
 * builds a new AuthenticationService around that provider for each configuration adapter it is
 * given.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Services
{
  public class AuthenticationServiceProvider
  {
    private IAuthenticationAdapterProvider adapterProviderField;

    internal IAuthenticationAdapterProvider AuthenticationAdapterProvider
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

    public AuthenticationServiceProvider(IAuthenticationAdapterProvider authenticationAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(authenticationAdapterProvider, "authenticationAdapterProvider");
      this.AuthenticationAdapterProvider = authenticationAdapterProvider;
    }

    /// <summary>
    /// A null configuration adapter throws here. Otherwise each call returns a separate service
    /// that shares the stored provider.
    /// </summary>
    public AuthenticationService Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      return new AuthenticationService(configurationAdapter, this.AuthenticationAdapterProvider);
    }
  }
}
