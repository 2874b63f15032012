/*
 * Tests authentication and domain administration through the security services reached from the
 * field f. One test creates a domain with a user and checks that only the right password gives a
 * token. The other creates a domain and a login, finds them through both the plain and the cached
 * domain services, then deletes them. It shows that the cached service keeps answering after the
 * login is gone from the database.
 */
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.Domain;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class AuthenticationAndDomainTests
    {
        /// <summary>
        /// xUnit builds a new instance of this class for each test, so each test starts with its
        /// own field.
        /// </summary>
        private readonly SecurityFixture f = new SecurityFixture();

        [Fact]
        public void Authenticate_accepts_the_right_password_only()
        {
            string login = f.Unique("ann");
            string domain = f.CreateDomainWithUser(f.Unique("U1"), login, "s3cret");

            AuthToken token;
            Assert.True(f.Authentication.IsAuthenticated(domain, login, "s3cret", LoginType.Membership, out token));
            Assert.NotNull(token);
            // The wrong password gives false and sets the token back to null.
            Assert.False(f.Authentication.IsAuthenticated(domain, login, "wrong", LoginType.Membership, out token));
            Assert.Null(token);
        }

        [Fact]
        public void Domain_and_login_are_created_found_through_both_domain_services_and_deleted()
        {
            var info = new DomainInfo { Name = "Generated " + f.Suffix, Profile = "<p/>" };
            string domain = f.Administration.CreateDomain(info);
            Assert.False(string.IsNullOrEmpty(domain));
            // CreateDomain returns the new code and also sets it on the DomainInfo passed in.
            Assert.Equal(domain, info.Code);

            string login = f.Unique("bob");
            Assert.Equal(login, f.Administration.CreateDomainLogin(domain, login, LoginType.Basic));

            Assert.Equal("Generated " + f.Suffix, f.Domains.GetDomainByCode(domain).Name);
            // The login is looked up in upper case, so this lookup must ignore case.
            Assert.Equal(domain, f.Domains.GetDomainByLogin(login.ToUpperInvariant()).Code);
            Assert.Equal(LoginType.Basic, f.Domains.GetLoginTypeByLogin(login));
            Assert.Equal(LoginType.Basic, f.Administration.GetLoginType(login));
            // These calls happen while the login still exists, so the cached service holds its
            // answers before the delete below.
            Assert.Equal(domain, f.CachedDomains.GetDomainByLogin(login).Code);
            Assert.Equal(LoginType.Basic, f.CachedDomains.GetLoginTypeByLogin(login));

            // The login is gone from the database; the cached service still answers from its cache.
            f.Administration.DeleteDomainLogin(domain, login);
            Assert.Throws<DbAdapterException>(() => f.Domains.GetDomainByLogin(login));
            Assert.Equal(domain, f.CachedDomains.GetDomainByLogin(login).Code);
            Assert.Equal(LoginType.Basic, f.CachedDomains.GetLoginTypeByLogin(login));

            f.Administration.DeleteDomain(domain);
            // Once the domain is deleted, looking it up by code raises DomainNotFoundException.
            Assert.Throws<DomainNotFoundException>(() => f.Domains.GetDomainByCode(domain));
        }
    }
}
