/*
 * Checks that errors the database reports by status code reach the service's callers as a
 * DbAdapterException. Its inner exception is the specific type for that code: not found,
 * ambiguous, already exists or in use.
 */
using System;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.AccessSubject;
using TELRARA.Security.Common.Exceptions.Domain;
using TELRARA.Security.Common.Exceptions.DomainLogin;
using TELRARA.Security.Common.Exceptions.User;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class ErrorPathTests
    {
        private readonly SecurityFixture f = new SecurityFixture();

        /// <summary>
        /// Runs the call and requires it to throw DbAdapterException whose inner exception is
        /// exactly T, not a subclass. It returns that inner exception so the caller can check its
        /// message or code.
        /// </summary>
        private static T Inner<T>(Action call) where T : Exception
        {
            return Assert.IsType<T>(Assert.Throws<DbAdapterException>(call).InnerException);
        }

        [Fact]
        public void Status_codes_of_the_database_reach_the_caller_as_the_adapters_exceptions()
        {
            string user = f.Unique("U1"), login = f.Unique("lea");
            string domain = f.CreateDomainWithUser(user, login, "pw");
            string group = f.Administration.CreateGroup(domain, new GroupInfo { Name = "G" });

            // 1020 not found, and 11020 for the second entity of a call
            Inner<DomainLoginNotFoundForLoginException>(() => f.Domains.GetDomainByLogin(f.Unique("nobody")));
            // The unknown user is the second code of the grant after the domain, and its code must
            // appear in the message.
            Assert.Contains(f.Unique("U9"), Inner<UserNotFoundException>(() => f.Administration.GrantGroupToUser(domain, f.Unique("U9"), group)).Message);

            // 1021 ambiguous: one login in two domains
            string other = f.Administration.CreateDomain(new DomainInfo { Code = f.Unique("D2") });
            // The same login now belongs to two domains, so a lookup by login alone can't pick
            // one.
            f.Administration.CreateDomainLogin(other, login, LoginType.Basic);
            Inner<AmbiguousDomainLoginFoundForLoginException>(() => f.Domains.GetDomainByLogin(login));

            // 1004 already exists
            Inner<DomainAlreadyExistsException>(() => f.Administration.CreateDomain(new DomainInfo { Code = domain }));

            // 1023 in use: an access subject that an ACL entry still refers to
            string read = f.Unique("READ"), doc = f.Unique("DOC");
            // This permission row has no access object type, and the access object below has none
            // either.
            f.Sql("INSERT INTO telrara_permission (code, name) VALUES (@p0, 'Read')", read);
            f.Authorization.CreateAccessObject(domain, "ENV", new AccessObjectInfo { Code = doc, Name = "Doc" });
            // ACL entries refer to the user's access subject id, so the entry below ties the user
            // to doc.
            string subject = f.Administration.GetUser(domain, user).AccessSubjectId;
            f.Authorization.UpdateAccess(domain, subject, read, doc, AccessType.Allow);
            // The inner exception carries the status code itself, 1023.
            Assert.Equal(1023, Inner<DeleteAccessSubjectException>(() => f.Authorization.DeleteAccessSubject(domain, subject)).ErrorCode);
        }
    }
}
