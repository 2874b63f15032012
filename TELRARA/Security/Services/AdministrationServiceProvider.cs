/*
 * Factory that keeps four adapter providers (principal, domain, authentication and messaging) and
 * gives all of them to a new AdministrationService each time Create is called with a configuration
 * adapter. The constructor checks each provider for null and then keeps it for the life of the
 * factory. Only the configuration adapter differs from one built service to the next. So every
 * service created by one factory shares the same four provider instances.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Services
{
  public class AdministrationServiceProvider
  {
    /// <summary>
    /// Backing fields for the internal properties below. Only the constructor here sets them, and
    /// it validates every argument first, so none of them is null after construction.
    /// </summary>
    private IPrincipalAdapterProvider principalAdapterProviderField;
    private IDomainAdapterProvider domainAdapterProviderField;
    private IAuthenticationAdapterProvider authenticationAdapterProviderField;
    private IMessagingAdapterProvider messagingAdapterProviderField;

    internal IPrincipalAdapterProvider PrincipalAdapterProvider
    {
      get
      {
        return this.principalAdapterProviderField;
      }
      set
      {
        this.principalAdapterProviderField = value;
      }
    }

    internal IDomainAdapterProvider DomainAdapterProvider
    {
      get
      {
        return this.domainAdapterProviderField;
      }
      set
      {
        this.domainAdapterProviderField = value;
      }
    }

    internal IAuthenticationAdapterProvider AuthenticationAdapterProvider
    {
      get
      {
        return this.authenticationAdapterProviderField;
      }
      set
      {
        this.authenticationAdapterProviderField = value;
      }
    }

    internal IMessagingAdapterProvider MessagingAdapterProvider
    {
      get
      {
        return this.messagingAdapterProviderField;
      }
      set
      {
        this.messagingAdapterProviderField = value;
      }
    }

    /// <summary>
    /// All four arguments are validated before any is stored, so a null in any position throws and
    /// no object is built.
    /// </summary>
    public AdministrationServiceProvider(IPrincipalAdapterProvider principalAdapterProvider, IDomainAdapterProvider domainAdapterProvider, IAuthenticationAdapterProvider authenticationAdapterProvider, IMessagingAdapterProvider messagingAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(principalAdapterProvider, "principalAdapterProvider");
      ValidationHelper.ValidateNotNullObject(domainAdapterProvider, "domainAdapterProvider");
      ValidationHelper.ValidateNotNullObject(authenticationAdapterProvider, "authenticationAdapterProvider");
      ValidationHelper.ValidateNotNullObject(messagingAdapterProvider, "messagingAdapterProvider");
      this.PrincipalAdapterProvider = principalAdapterProvider;
      this.DomainAdapterProvider = domainAdapterProvider;
      this.AuthenticationAdapterProvider = authenticationAdapterProvider;
      this.MessagingAdapterProvider = messagingAdapterProvider;
    }

    /// <summary>
    /// Builds a fresh service on every call rather than reusing one. A null configuration adapter
    /// throws before anything is constructed.
    /// </summary>
    public AdministrationService Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      return new AdministrationService(configurationAdapter, this.PrincipalAdapterProvider, this.DomainAdapterProvider, this.AuthenticationAdapterProvider, this.MessagingAdapterProvider);
    }
  }
}
