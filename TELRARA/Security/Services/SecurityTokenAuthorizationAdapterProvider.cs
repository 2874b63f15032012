/*
 * Routes a security token's authorization questions to the authorization service of the named
 * system domain. Each call rebuilds that service from the installation configuration the tenant
 * registry gives for the domain. The class is both the provider and the adapter, so every adapter
 * it hands out shares the two providers injected here.
 */
using System.Collections.Generic;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Services;
using TELRARA.TenantRegistry.Common.Adapters.Interfaces;

namespace TELRARA.Security.Services
{
  /// <summary>
  /// Answers the authorization questions of a security token through the authorization service of its system domain.
  /// </summary>
  public class SecurityTokenAuthorizationAdapterProvider : ISecurityTokenAuthorizationAdapterProvider, ISecurityTokenAuthorizationAdapter
  {
    private readonly IAuthorizationServiceProvider authorizationServiceProvider;
    private readonly ITenantRegistryConfigurationAdapterProvider configurationAdapterProvider;

    public SecurityTokenAuthorizationAdapterProvider(IAuthorizationServiceProvider authorizationServiceProvider, ITenantRegistryConfigurationAdapterProvider configurationAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(authorizationServiceProvider, "authorizationServiceProvider");
      ValidationHelper.ValidateNotNullObject(configurationAdapterProvider, "configurationAdapterProvider");
      this.authorizationServiceProvider = authorizationServiceProvider;
      this.configurationAdapterProvider = configurationAdapterProvider;
    }

    /// <summary>
    /// Returns this instance rather than a new adapter, so all callers share one stateless object
    /// and its two providers.
    /// </summary>
    public ISecurityTokenAuthorizationAdapter Create()
    {
      return this;
    }

    public bool IsAuthorized(SecurityToken token, string systemDomain, string[] accessSubjects, string accessObject, string permission)
    {
      return this.GetService(systemDomain).IsAuthorized(systemDomain, accessSubjects, accessObject, permission);
    }

    /// <summary>
    /// The service's string array is returned as it is, typed as an enumerable.
    /// </summary>
    public IEnumerable<string> GetAuthorized(SecurityToken token, string systemDomain, string[] accessSubjects, string[] accessObjects, string permission)
    {
      return this.GetService(systemDomain).GetAuthorized(systemDomain, accessSubjects, accessObjects, permission);
    }

    /// <summary>
    /// Nothing is cached: each check resolves the domain's installation configuration and builds a
    /// fresh authorization service. The domain is validated first, so a null domain never reaches
    /// the tenant registry.
    /// </summary>
    private IAuthorizationService GetService(string systemDomain)
    {
      ValidationHelper.ValidateNotNullString(systemDomain, "systemDomain");
      return this.authorizationServiceProvider.Create(this.configurationAdapterProvider.CreateInstallationByDomain(systemDomain));
    }
  }
}
