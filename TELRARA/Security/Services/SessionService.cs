/*
 * Creates sessions and removes expired ones for a domain through a session adapter that the
 * provider builds from the base configuration. Both public methods validate their input, obtain
 * the adapter, then run a protected virtual Internal step inside two nested try blocks. The inner
 * block wraps any failure in an operation-specific exception that names the domain. The outer
 * block passes that exception to HandleException and rethrows it, and a finally logs the time
 * elapsed since the start mark.
 */
using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions;

namespace TELRARA.Security.Services
{
  public class SessionService : BaseService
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

    public SessionService(IConfigurationAdapter configurationAdapter, ISessionAdapterProvider sessionAdapterProvider)
      : base(configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(sessionAdapterProvider, "sessionAdapterProvider");
      this.SessionAdapterProvider = sessionAdapterProvider;
    }

    /// <summary>
    /// expDate is set right after validation as createdDate plus expPeriod, so 10:00 plus 30
    /// minutes gives 10:30 even if creation later fails. The login becomes both the subject id and
    /// the creator.
    /// </summary>
    public string CreateSession(string domain, string login, DateTime createdDate, TimeSpan expPeriod, out DateTime expDate)
    {
      this.ValidateDomain(domain);
      ValidationHelper.ValidateNotNullObject(login, "login");
      expDate = createdDate.Add(expPeriod);
      DateTime startMark = this.GetStartMark("CreateSession");
      // Obtained before the try, so a failure here is not wrapped, not passed to HandleException
      // and not timed.
      ISessionAdapter dbAdapter = this.GetDbAdapter();
      try
      {
        try
        {
          SessionInfo session = new SessionInfo();
          session.AccessSubjectId = login;
          session.CreatedBy = login;
          session.CreatedDate = createdDate;
          session.ExpirationPeriod = expPeriod;
          return this.CreateSessionInternal(dbAdapter, domain, session);
        }
        catch (Exception ex)
        {
          // Every failure inside the inner block, including validation in CreateSessionInternal,
          // reaches callers as CreateSessionException with the original as inner exception.
          throw new CreateSessionException(domain, ex);
        }
      }
      catch (Exception ex)
      {
        this.HandleException(ex);
        throw;
      }
      finally
      {
        this.LogElapsedTime("CreateSession", startMark);
      }
    }

    /// <summary>
    /// Repeats the domain check, requires a session, and returns whatever string the adapter gives
    /// back.
    /// </summary>
    protected virtual string CreateSessionInternal(ISessionAdapter dbAdapter, string domain, SessionInfo session)
    {
      this.ValidateDomain(domain);
      ValidationHelper.ValidateNotNullObject(session, "session");
      return dbAdapter.CreateSession(domain, session);
    }

    /// <summary>
    /// maxCount is forwarded untouched, so any limit it sets is applied by the adapter. The method
    /// returns the adapter's string array, wrapped on failure in ClearExpiredSessionsException.
    /// </summary>
    public string[] ClearExpiredSessions(string domain, TimeSpan expPeriod, int maxCount)
    {
      this.ValidateDomain(domain);
      ValidationHelper.ValidateNotNullObject(domain, "domain");
      DateTime startMark = this.GetStartMark("ClearExpiredSessions");
      ISessionAdapter dbAdapter = this.GetDbAdapter();
      try
      {
        try
        {
          return this.ClearExpiredSessionsInternal(dbAdapter, domain, expPeriod, maxCount);
        }
        catch (Exception ex)
        {
          throw new ClearExpiredSessionsException(domain, ex);
        }
      }
      catch (Exception ex)
      {
        this.HandleException(ex);
        throw;
      }
      finally
      {
        this.LogElapsedTime("ClearExpiredSessions", startMark);
      }
    }

    protected virtual ISessionAdapter GetDbAdapter()
    {
      return this.SessionAdapterProvider.CreateSessionAdapter(this.GetConfigurationAdapter());
    }

    protected virtual string[] ClearExpiredSessionsInternal(ISessionAdapter dbAdapter, string domain, TimeSpan expPeriod, int maxCount)
    {
      this.ValidateDomain(domain);
      ValidationHelper.ValidateNotNullObject(dbAdapter, "dbAdapter");
      ValidationHelper.ValidateNotNullObject(expPeriod, "expPeriod");
      return dbAdapter.ClearExpiredSessions(domain, expPeriod, maxCount);
    }

    /// <summary>
    /// Rejects a sid through ValidateNotNullString.
    /// </summary>
    protected virtual void ValidateSid(string sid)
    {
      ValidationHelper.ValidateNotNullString(sid, "sid");
    }
  }
}
