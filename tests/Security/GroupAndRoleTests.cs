/*
 * Covers group and role administration on the database. The tests cover creation with given and
 * generated codes, update and read-back, and search by name and environment with a total count.
 * They also cover the three grant links between users, groups and roles in both directions, and
 * the access subjects a user's login resolves to. Each name carries the fixture's suffix, so
 * searches only see rows of the current test, and the last test inserts a pool with raw SQL
 * because no service creates one.
 */
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions.Group;
using TELRARA.Security.Common.Exceptions.Role;
using Xunit;

namespace TELRARA.Tests.Security
{
    public class GroupAndRoleTests
    {
        private readonly SecurityFixture f = new SecurityFixture();

        [Fact]
        public void Groups_and_roles_are_created_searched_updated_and_deleted()
        {
            string domain = f.Administration.CreateDomain(new DomainInfo { Code = f.Unique("D") });
            var groupInfo = new GroupInfo { Name = "Group " + f.Suffix, Description = "first" };
            string group = f.Administration.CreateGroup(domain, groupInfo);
            Assert.False(string.IsNullOrEmpty(group));
            // CreateGroup writes the generated code back into the GroupInfo it was given, so the
            // returned value and groupInfo.Code match.
            Assert.Equal(group, groupInfo.Code);
            string role = f.Administration.CreateRole(domain, "ENV", new RoleInfo { Code = f.Unique("R"), LocalCode = "R", Name = "Role " + f.Suffix });
            // A role created with an explicit Code gets exactly that code back.
            Assert.Equal(f.Unique("R"), role);

            f.Administration.UpdateGroup(domain, group, new GroupInfo { Code = group, Name = "Team " + f.Suffix, Description = "second" });
            // This RoleInfo has no Environment, yet the read below still shows "ENV", so an update
            // leaves the environment as it was created.
            f.Administration.UpdateRole(domain, role, new RoleInfo { Code = role, Name = "Duty " + f.Suffix, Description = "third" });
            GroupInfo readGroup = f.Administration.GetGroup(domain, group);
            Assert.Equal(new[] { "Team " + f.Suffix, "second" }, new[] { readGroup.Name, readGroup.Description });
            RoleInfo readRole = f.Administration.GetRole(domain, role);
            Assert.Equal(new[] { "Duty " + f.Suffix, "third", "ENV" }, new[] { readRole.Name, readRole.Description, readRole.Environment });

            int total;
            // The search Name is only the suffix, yet it finds "Team <suffix>", so the name filter
            // matches part of a name; total counts all matches, here the one group.
            Assert.Equal(group, f.Administration.GetGroups(domain, new SearchGroupsInfo { Name = f.Suffix }, out total).Single().Code);
            Assert.Equal(1, total);
            Assert.Equal(role, f.Administration.GetRoles(domain, new SearchRolesInfo { Name = f.Suffix, Environment = "ENV" }, out total).Single().Code);
            // The overloads without search info list every group or role of the domain.
            Assert.Contains(f.Administration.GetGroups(domain), g => g.Code == group);
            Assert.Contains(f.Administration.GetRoles(domain), r => r.Code == role);

            f.Administration.DeleteGroup(domain, group);
            f.Administration.DeleteRole(domain, role);
            // After deletion each read fails with the adapter's exception around the group or role
            // not-found type.
            Assert.IsType<GroupNotFoundException>(Assert.Throws<DbAdapterException>(() => f.Administration.GetGroup(domain, group)).InnerException);
            Assert.IsType<RoleNotFoundException>(Assert.Throws<DbAdapterException>(() => f.Administration.GetRole(domain, role)).InnerException);
            // A role without a Code gets a generated code that starts with its environment and
            // "_".
            Assert.StartsWith("ENV_", f.Administration.CreateRole(domain, "ENV", new RoleInfo { Name = "Role 2 " + f.Suffix }));
        }

        [Fact]
        public void Grants_are_listed_both_ways_and_revoked()
        {
            string user = f.Unique("U1");
            string domain = f.CreateDomainWithUser(user, f.Unique("gil"), "pw");
            string group = f.Administration.CreateGroup(domain, new GroupInfo { Name = "G" });
            string role = f.Administration.CreateRole(domain, "ENV", new RoleInfo { Code = f.Unique("R1"), Name = "R1" });
            string groupRole = f.Administration.CreateRole(domain, "ENV", new RoleInfo { Code = f.Unique("R2"), Name = "R2" });

            // These are three separate links: the user to the group, the user directly to one
            // role, and the group to another role.
            f.Administration.GrantGroupToUser(domain, user, group);
            f.Administration.GrantRoleToUser(domain, user, role);
            f.Administration.GrantRoleToGroup(domain, group, groupRole);

            Assert.Equal(group, f.Administration.GetUserGroups(domain, user).Single().Code);
            Assert.Equal(user, f.Administration.GetGroupUsers(domain, group).Single().Code);
            // Single() shows that GetUserRoles lists only the role granted directly, not
            // groupRole, which the user holds through its group.
            Assert.Equal(role, f.Administration.GetUserRoles(domain, user).Single().Code);
            Assert.Equal(user, f.Administration.GetRoleUsers(domain, role).Single().Code);
            Assert.Equal(groupRole, f.Administration.GetGroupRoles(domain, group).Single().Code);
            Assert.Equal(group, f.Administration.GetRoleGroups(domain, groupRole).Single().Code);
            // The tenant lookups take no domain and still find the same direct grants.
            Assert.Equal(role, f.Administration.GetTenantUserRoles(user).Single().Code);
            Assert.Equal(groupRole, f.Administration.GetTenantGroupRoles(group).Single().Code);

            f.Administration.RevokeGroupFromUser(domain, user, group);
            f.Administration.RevokeRoleFromUser(domain, user, role);
            f.Administration.RevokeRoleFromGroup(domain, group, groupRole);
            // GetUserGroups reads its revoked link from the user's side, while GetRoleUsers and
            // GetRoleGroups read the other two from the role's side.
            Assert.Empty(f.Administration.GetUserGroups(domain, user));
            Assert.Empty(f.Administration.GetRoleUsers(domain, role));
            Assert.Empty(f.Administration.GetRoleGroups(domain, groupRole));
        }

        [Fact]
        public void A_users_access_subjects_hold_its_groups_roles_and_pools()
        {
            string user = f.Unique("U1"), login = f.Unique("hal");
            string domain = f.CreateDomainWithUser(user, login, "pw");
            string group = f.Administration.CreateGroup(domain, new GroupInfo { Name = "G" });
            string role = f.Administration.CreateRole(domain, "ENV", new RoleInfo { Code = f.Unique("R"), Name = "R" });
            f.Administration.GrantGroupToUser(domain, user, group);
            // The role is granted only to the group, never to the user, so it can appear among the
            // user's access subjects only through the group.
            f.Administration.GrantRoleToGroup(domain, group, role);
            string pool = f.Unique("P"), poolSubject = f.Unique("PAS");
            // Three linked rows are written: an access subject of type 4, a pool pointing at it by
            // accesssubjectcode, and the pool's membership of the user. The access subject is
            // inserted before the pool that names it.
            f.Sql("INSERT INTO telrara_access_subject (code, name, type) VALUES (@p0, 'Pool', 4);" +
                  "INSERT INTO telrara_pool (code, name, accesssubjectcode) VALUES (@p1, 'Pool', @p0);" +
                  "INSERT INTO telrara_pool_user (poolcode, usercode) VALUES (@p1, @p2)", poolSubject, pool, user);

            AccessSubjectEntryCollection subjects;
            // The subjects are looked up by login, not by user code, and come back through the out
            // parameter.
            f.Administration.GetUserAccessSubjects(domain, login, out subjects);

            UserInfo userInfo = f.Administration.GetUser(domain, user);
            Assert.Equal(userInfo.AccessSubjectId, subjects.GetUserAccessSubject().AccessSubject);
            // The order is fixed: the user, then its group, then the role reached through the
            // group, then the pool.
            Assert.Equal(new[] { AccessSubjectType.User, AccessSubjectType.Group, AccessSubjectType.Role, AccessSubjectType.Pool },
                subjects.Select(s => s.Type).ToArray());
            // Name holds each entry's code (user, group, role, pool), while AccessSubject holds
            // the separate access subject id, as the last entry's poolSubject shows.
            Assert.Equal(new[] { user, group, role, pool }, subjects.Select(s => s.Name));
            Assert.Equal(poolSubject, subjects.Last().AccessSubject);

            Assert.Contains(f.Administration.GetPools(domain), p => p.Code == pool && p.AccessSubject == poolSubject);
            // A user's access subject is listed with type "1", the same type given to Ann in the
            // authorization tests.
            Assert.Contains(f.Administration.GetAccessSubjects(domain), s => s.Code == userInfo.AccessSubjectId && s.Type == "1");
        }
    }
}
