/*
 * Exercises the authorization service end to end on the database. One test builds access objects,
 * subjects and ACL entries through the service, checks allow and deny decisions, reads the ACL
 * back and deletes everything. The other checks that a security token answers the same questions
 * through its system domain. No service creates access object types or permissions, so both tests
 * insert them with raw SQL first, and every code carries the fixture's suffix.
 */
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.AccessObject;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class AuthorizationTests
    {
        private readonly SecurityFixture f = new SecurityFixture();

        [Fact]
        public void Access_is_granted_denied_listed_and_deleted()
        {
            string domain = f.Unique("D"), type = f.Unique("T"), read = f.Unique("READ");
            // The permission row points at the access object type inserted earlier in the same
            // command, so the two inserts must run in this order.
            f.Sql("INSERT INTO telrara_access_object_type (code, name) VALUES (@p0, 'Document');" +
                  "INSERT INTO telrara_permission (code, accessobjecttype, name) VALUES (@p1, @p0, 'Read')", type, read);

            string doc1 = f.Authorization.CreateAccessObject(domain, "ENV", new AccessObjectInfo { Code = f.Unique("DOC1"), AccessObjectType = type, Name = "Doc 1" });
            string doc2 = f.Authorization.CreateAccessObject(domain, "ENV", new AccessObjectInfo { Code = f.Unique("DOC2"), AccessObjectType = type, Name = "Doc 2" });
            string ann = f.Authorization.CreateAccessSubject(domain, "ENV", new AccessSubjectInfo { Code = f.Unique("ANN"), Type = "1", Name = "Ann" });
            string team = f.Authorization.CreateAccessSubject(domain, "ENV", new AccessSubjectInfo { Code = f.Unique("TEAM"), Type = "2", Name = "Team" });
            // A supplied Code comes back unchanged as the code of the new object or subject.
            Assert.Equal(f.Unique("DOC1"), doc1);
            Assert.Equal(f.Unique("ANN"), ann);
            // Without a Code the service generates one, and the test expects it to begin with the
            // environment passed in, here "ENV_".
            Assert.StartsWith("ENV_", f.Authorization.CreateAccessObject(domain, "ENV", new AccessObjectInfo { AccessObjectType = type, Name = "Doc 3" }));

            f.Authorization.UpdateAccess(domain, ann, read, doc1, AccessType.Allow);
            f.Authorization.UpdateAccess(domain, ann, read, doc2, AccessType.Allow);
            f.Authorization.UpdateAccess(domain, team, read, doc2, AccessType.Deny);

            Assert.True(f.Authorization.IsAuthorized(domain, new[] { ann }, doc1, read));
            // Ann is allowed on doc2 but Team is denied, and asking for both gives false, so one
            // Deny among the subjects outweighs an Allow.
            Assert.False(f.Authorization.IsAuthorized(domain, new[] { ann, team }, doc2, read));
            // Team has no entry on doc1 at all, and a missing entry counts as not authorized.
            Assert.False(f.Authorization.IsAuthorized(domain, new[] { team }, doc1, read));
            Assert.Equal(new[] { doc1, doc2 }, f.Authorization.GetAuthorized(domain, new[] { ann }, new[] { doc1, doc2 }, read));
            // With Team added, its Deny on doc2 drops doc2, and only doc1 remains in the filtered
            // list.
            Assert.Equal(new[] { doc1 }, f.Authorization.GetAuthorized(domain, new[] { ann, team }, new[] { doc1, doc2 }, read));

            // Sorting by subject code fixes the order: "ANN-…" sorts before "TEAM-…", so Ann's
            // Allow entry comes first.
            var acl = f.Authorization.GetACLByAccessObject(domain, doc2).OrderBy(a => a.AccessSubject).ToArray();
            Assert.Equal(new[] { ann, team }, acl.Select(a => a.AccessSubject));
            Assert.Equal(new[] { "1", "2" }, acl.Select(a => a.AccessSubjectType));
            Assert.Equal(new[] { AccessType.Allow, AccessType.Deny }, acl.Select(a => a.AccessType).ToArray());
            Assert.All(acl, a => Assert.Equal(read, a.Permission));

            // Updating an existing entry changes its access type.
            f.Authorization.UpdateAccess(domain, team, read, doc2, AccessType.Allow);
            // Both entries are now Allow, so the pair that was refused on doc2 above is
            // authorized.
            Assert.True(f.Authorization.IsAuthorized(domain, new[] { ann, team }, doc2, read));

            // Objects are deleted before subjects. The error path test shows that a subject still
            // named in an ACL entry can't be deleted, so this order relies on deleting an object
            // to remove its entries.
            f.Authorization.DeleteAccessObject(domain, doc1);
            f.Authorization.DeleteAccessObject(domain, doc2);
            f.Authorization.DeleteAccessSubject(domain, ann);
            f.Authorization.DeleteAccessSubject(domain, team);
            // Reading the ACL of a deleted object fails with the adapter's exception wrapping the
            // not-found one.
            var ex = Assert.Throws<DbAdapterException>(() => f.Authorization.GetACLByAccessObject(domain, doc2));
            Assert.IsType<AccessObjectNotFoundException>(ex.InnerException);
        }

        [Fact]
        public void A_security_token_is_authorized_through_the_authorization_service_of_its_system_domain()
        {
            string domain = f.Unique("D"), type = f.Unique("T");
            f.Sql("INSERT INTO telrara_access_object_type (code, name) VALUES (@p0, 'Document');" +
                  "INSERT INTO telrara_permission (code, accessobjecttype, name) VALUES (@p1, @p0, 'Read')", type, domain + "_READ");
            // Object and permission codes are the domain code joined by "_" to a local code, which
            // is the form the token is expected to build from "DOC" and "READ".
            f.Authorization.CreateAccessObject(domain, "ENV", new AccessObjectInfo { Code = domain + "_DOC", AccessObjectType = type, Name = "Doc" });
            string ann = f.Authorization.CreateAccessSubject(domain, "ENV", new AccessSubjectInfo { Code = f.Unique("ANN"), Type = "1", Name = "Ann" });
            f.Authorization.UpdateAccess(domain, ann, domain + "_READ", domain + "_DOC", AccessType.Allow);

            // The token reaches authorization through the SystemDomain set here and checks with
            // the access subjects added to its data.
            var data = new SecurityTokenData { SystemDomain = domain };
            data.AddAccessSubjectEntry(new AccessSubjectEntry(ann, AccessSubjectType.User, "ann", "Ann"));
            var token = new SecurityToken(f.Unique("SID"), data);

            Assert.True(token.IsAuthorized(domain, "DOC", "READ"));
            // No "WRITE" permission exists for the domain, so the check returns false instead of
            // throwing.
            Assert.False(token.IsAuthorized(domain, "DOC", "WRITE"));
            // The result holds the local codes as they were passed in, not the prefixed ones, and
            // "OTHER" is dropped because no such object exists.
            Assert.Equal(new[] { "DOC" }, token.GetAuthorized(domain, new[] { "DOC", "OTHER" }, "READ"));
        }
    }
}
