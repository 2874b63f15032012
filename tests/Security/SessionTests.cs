/*
 * Creates two sessions for one login, one of them already expired, and checks that clearing
 * expired sessions returns and removes only the expired one.
 */
using System;
using TELRARA.Security.Common.Domain;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class SessionTests
    {
        private readonly SecurityFixture f = new SecurityFixture();

        [Fact]
        public void Sessions_are_created_and_the_expired_ones_cleared()
        {
            string login = f.Unique("kim");
            string domain = f.Administration.CreateDomain(new DomainInfo { Code = f.Unique("D") });
            f.Administration.CreateDomainLogin(domain, login, LoginType.Basic);
            // The start is three hours back and the duration is one hour, so the first session
            // expired two hours ago.
            DateTime created = DateTime.Now.AddHours(-3);
            DateTime expires;

            string old = f.Sessions.CreateSession(domain, login, created, TimeSpan.FromHours(1), out expires);
            // The expiry is the creation time plus the duration.
            Assert.Equal(created.AddHours(1), expires);
            string fresh = f.Sessions.CreateSession(domain, login, DateTime.Now, TimeSpan.FromHours(1), out expires);
            Assert.False(string.IsNullOrEmpty(old));
            // Each session gets its own id.
            Assert.NotEqual(old, fresh);

            Assert.Equal(new[] { old }, f.Sessions.ClearExpiredSessions(domain, TimeSpan.FromHours(1), 10));
            // The expired session is gone after the first clear, so nothing is left to return.
            Assert.Empty(f.Sessions.ClearExpiredSessions(domain, TimeSpan.FromHours(1), 10));
        }
    }
}
