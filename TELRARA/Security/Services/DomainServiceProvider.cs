/*
 * Factory for IDomainService that keeps one null-checked domain adapter provider. Create wraps it
 * in a new, uncached DomainService for every configuration adapter it is given.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Services;

namespace TELRARA.Security.Services
{
  public class DomainServiceProvider : IDomainServiceProvider
  {
    private IDomainAdapterProvider domainAdapterProviderField;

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

    public DomainServiceProvider(IDomainAdapterProvider domainAdapterProvider)
    {
      ValidationHelper.ValidateNotNullObject(domainAdapterProvider, "domainAdapterProvider");
      this.DomainAdapterProvider = domainAdapterProvider;
    }

    /// <summary>
    /// Throws on a null configuration adapter. DomainCacheServiceProvider is the caching
    /// alternative behind the same interface.
    /// </summary>
    public IDomainService Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      return (IDomainService) new DomainService(configurationAdapter, this.DomainAdapterProvider);
    }
  }
}
