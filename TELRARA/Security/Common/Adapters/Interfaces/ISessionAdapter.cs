/*
 * Contract for creating, validating and removing the sessions of a domain and for clearing expired
 * ones, with a provider built from a configuration adapter.
 */
using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Session adapter.
    /// </summary>
    public interface ISessionAdapter
    {
        string CreateSession(string domain, SessionInfo session);

        string[] ClearExpiredSessions(string domain, TimeSpan expPeriod, int maxCount);

        /// <summary>
        /// modifiedDate is nullable, so a caller may pass no date.
        /// </summary>
        void ValidateSession(string domain, string sid, DateTime? modifiedDate);

        void RemoveSession(string domain, string session);
    }

    /// <summary>
    /// Creates session adapters.
    /// </summary>
    public interface ISessionAdapterProvider
    {
        ISessionAdapter CreateSessionAdapter(IConfigurationAdapter configurationAdapter);
    }
}
