/*
 * Checks a user's credentials for a domain through an authentication adapter. The provider builds
 * that adapter anew on each call from the base service's configuration. IsAuthenticated validates
 * the domain and the login, logs the attempt at debug level, then returns the adapter's answer and
 * the token it sets. Any exception raised after validation goes to HandleException and is rethrown
 * unchanged.
 */
using System;
using Common.Logging;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Services;
using TELRARA.Security.Common.Adapters.Interfaces;
using Braverex.Localization.Common;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Services
{
  public class AuthenticationService : BaseService
  {
    /// <summary>
    /// Shared by every instance of the class; the Logger property reads it under loggerLock.
    /// </summary>
    private static readonly ILog loggerField = LogManager.GetLogger(typeof (AuthenticationService));
    private static readonly object loggerLock = new object();
    private IAuthenticationAdapterProvider adapterProviderField;

    internal ILog Logger
    {
      get
      {
        lock (AuthenticationService.loggerLock)
          return AuthenticationService.loggerField;
      }
    }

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

    public AuthenticationService(IConfigurationAdapter configurationAdapter, IAuthenticationAdapterProvider authenticationAdapterProvider)
      : base(configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(authenticationAdapterProvider, "authenticationAdapterProvider");
      this.AuthenticationAdapterProvider = authenticationAdapterProvider;
    }

    /// <summary>
    /// Validation runs before the try, so a bad domain or login throws without passing through
    /// HandleException. The token out parameter is set by the adapter call.
    /// </summary>
    public bool IsAuthenticated(string domain, string username, string password, LoginType loginType, out TELRARA.Framework.Security.AuthToken token)
    {
      this.ValidateDomain(domain);
      this.ValidateLogin(username);
      try
      {
        LogHelper.Debug(this.Logger, string.Format(LocManager.LogsDebug.D1100017, domain, username, loginType));
        IAuthenticationAdapter authenticationAdapter = this.GetAuthenticationAdapter();
        return authenticationAdapter.IsAuthenticated(domain, username, password, loginType, out token);
      }
      catch (Exception ex)
      {
        this.HandleException(ex);
        throw;
      }
    }

    protected virtual IAuthenticationAdapter GetAuthenticationAdapter()
    {
      return this.AuthenticationAdapterProvider.CreateAuthenticationAdapter(this.GetConfigurationAdapter());
    }

    /// <summary>
    /// Empty hook, so the base accepts any login, null included. A subclass can override it to
    /// reject a login before the adapter is reached.
    /// </summary>
    protected virtual void ValidateLogin(string login)
    {
    }
  }
}
