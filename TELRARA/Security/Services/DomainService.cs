/*
 * Looks up a domain by login or by code, and a login's LoginType, through a domain adapter created
 * per call from the provider and the base configuration. Each public method validates its argument
 * and then runs a protected virtual Internal step, which subclasses such as DomainCacheService
 * override. The not-found exceptions are rethrown untouched, while any other exception goes
 * through HandleException before it is rethrown.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.Domain;
using TELRARA.Security.Common.Exceptions.DomainLogin;
using TELRARA.Security.Common.Services;

namespace TELRARA.Security.Services
{
  public class DomainService : BaseService, IDomainService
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

    public DomainService(IConfigurationAdapter configurationAdapter, IDomainAdapterProvider domainAdapterProvider)
      : base(configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(domainAdapterProvider, "domainAdapterProvider");
      this.DomainAdapterProvider = domainAdapterProvider;
    }

    /// <summary>
    /// ValidateLogin is empty here, so any login reaches the Internal step unless a subclass
    /// overrides the hook.
    /// </summary>
    public DomainInfo GetDomainByLogin(string login)
    {
      this.ValidateLogin(login);
      try
      {
        return this.GetDomainByLoginInternal(login);
      }
      catch (DomainNotFoundForLoginException ex)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        this.HandleException(ex);
        throw;
      }
    }

    protected virtual DomainInfo GetDomainByLoginInternal(string login)
    {
      IDomainAdapter domainAdapter = this.GetDomainAdapter();
      return domainAdapter.GetDomainByLogin(login);
    }

    /// <summary>
    /// The code is validated with the same ValidateDomain rule that other services apply to domain
    /// names.
    /// </summary>
    public DomainInfo GetDomainByCode(string code)
    {
      this.ValidateDomain(code);
      try
      {
        return this.GetDomainByCodeInternal(code);
      }
      catch (DomainNotFoundException ex)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        this.HandleException(ex);
        throw;
      }
    }

    protected virtual DomainInfo GetDomainByCodeInternal(string code)
    {
      IDomainAdapter domainAdapter = this.GetDomainAdapter();
      return domainAdapter.GetDomain(code);
    }

    protected virtual void ValidateLogin(string login)
    {
    }

    /// <summary>
    /// Shares the login-based not-found handling of GetDomainByLogin.
    /// </summary>
    public LoginType GetLoginTypeByLogin(string login)
    {
      this.ValidateLogin(login);
      try
      {
        return this.GetLoginTypeByLoginInternal(login);
      }
      catch (DomainNotFoundForLoginException ex)
      {
        throw;
      }
      catch (System.Exception ex)
      {
        this.HandleException(ex);
        throw;
      }
    }

    protected virtual LoginType GetLoginTypeByLoginInternal(string login)
    {
      IDomainAdapter domainAdapter = this.GetDomainAdapter();
      return domainAdapter.GetLoginTypeByLogin(login);
    }

    protected virtual IDomainAdapter GetDomainAdapter()
    {
      return this.DomainAdapterProvider.CreateDomainAdapter(this.GetConfigurationAdapter());
    }
  }
}
