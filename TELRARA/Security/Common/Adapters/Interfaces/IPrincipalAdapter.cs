/*
 * Contract for the users, groups and roles of a domain and the links between them, plus profiles,
 * preferences, signatures, stamps, pools and access subjects. A provider builds an implementation
 * from a configuration adapter. Most members take the domain as their first argument.
 */
using System.Collections.Generic;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Principal adapter: users, groups, roles, profiles, preferences, signatures, stamps and access subjects.
    /// </summary>
    public interface IPrincipalAdapter
    {
        /// <summary>
        /// The three tenant role lookups are the only members without a domain argument.
        /// </summary>
        IEnumerable<RoleInfo> GetTenantUserRoles(string user);

        IEnumerable<RoleInfo> GetTenantGroupRoles(string group);

        IEnumerable<RoleInfo> GetTenantRoles();

        UserInfo GetUser(string domain, string user);

        IEnumerable<UserInfo> GetUsers(string domain);

        /// <summary>
        /// The search overloads return a sequence and report a totalCount through an out parameter;
        /// SearchGroupsInfo and SearchRolesInfo carry First, Limit, Direction and Order for that
        /// purpose.
        /// </summary>
        IEnumerable<UserInfo> GetUsers(string domain, SearchUsersInfo info, out int totalCount);

        UserInfo GetUserByLogin(string domain, string login);

        UserInfo GetUserByEmail(string domain, string email);

        /// <summary>
        /// Every Create method here returns a string, while the updates and deletes return nothing.
        /// </summary>
        string CreateUser(string domain, UserInfo user);

        /// <summary>
        /// The code argument names the user apart from the UserInfo object.
        /// </summary>
        void UpdateUser(string domain, string code, UserInfo user);

        void DeleteUser(string domain, string user);

        UserProfileInfo GetUserProfile(string domain, string user);

        UserPreferenceInfo GetUserPreferenceByLogin(string domain, string login);

        void UpdateUserProfile(string domain, string user, UserProfileInfo info);

        /// <summary>
        /// The photo update takes the whole UserProfileInfo, the same type that UpdateUserProfile
        /// takes.
        /// </summary>
        void UpdateUserPhoto(string domain, string user, UserProfileInfo info);

        void UpdateUserPreferenceByLogin(string domain, string login, UserPreferenceInfo info);

        GroupInfo GetGroup(string domain, string group);

        IEnumerable<GroupInfo> GetGroups(string domain);

        IEnumerable<GroupInfo> GetGroups(string domain, SearchGroupsInfo info, out int totalCount);

        string CreateGroup(string domain, GroupInfo group);

        void UpdateGroup(string domain, string group, GroupInfo info);

        void DeleteGroup(string domain, string group);

        RoleInfo GetRole(string domain, string role);

        IEnumerable<RoleInfo> GetRoles(string domain);

        IEnumerable<RoleInfo> GetRoles(string domain, SearchRolesInfo info, out int totalCount);

        /// <summary>
        /// Roles are the only principals created with an environment argument, even though RoleInfo
        /// also has an Environment property.
        /// </summary>
        string CreateRole(string domain, string environment, RoleInfo info);

        void UpdateRole(string domain, string role, RoleInfo info);

        void DeleteRole(string domain, string role);

        /// <summary>
        /// Grants and revokes come in matching pairs for user-group, user-role and group-role
        /// links.
        /// </summary>
        void GrantGroupToUser(string domain, string user, string group);

        void RevokeGroupFromUser(string domain, string user, string group);

        void GrantRoleToUser(string domain, string user, string role);

        void RevokeRoleFromUser(string domain, string user, string role);

        void GrantRoleToGroup(string domain, string group, string role);

        void RevokeRoleFromGroup(string domain, string group, string role);

        IEnumerable<RoleInfo> GetUserRoles(string domain, string user);

        IEnumerable<RoleInfo> GetGroupRoles(string domain, string group);

        IEnumerable<GroupInfo> GetUserGroups(string domain, string user);

        IEnumerable<UserInfo> GetGroupUsers(string domain, string group);

        IEnumerable<GroupInfo> GetRoleGroups(string domain, string role);

        IEnumerable<UserInfo> GetRoleUsers(string domain, string role);

        /// <summary>
        /// The result comes back only through the out parameter; the method itself returns nothing.
        /// </summary>
        void GetUserAccessSubjectsByLogin(string domain, string login, out AccessSubjectEntryCollection dict);

        /// <summary>
        /// These two return arrays, where the other list lookups return IEnumerable.
        /// </summary>
        AccessSubjectInfo[] GetAccessSubjects(string domain);

        PoolInfo[] GetPools(string domain);

        IEnumerable<UserSignature> GetUserSignatures(string domain, string userCode);

        UserSignature GetUserSignature(string domain, string userCode, string code);

        /// <summary>
        /// Create and Update of a signature take no user code argument, unlike Get and Delete,
        /// which take userCode as well as the signature code; stamps follow the same pattern.
        /// </summary>
        string CreateUserSignature(string domain, UserSignature obj);

        void UpdateUserSignature(string domain, UserSignature obj);

        void DeleteUserSignature(string domain, string userCode, string code);

        IEnumerable<UserStamp> GetUserStamps(string domain, string userCode);

        UserStamp GetUserStamp(string domain, string userCode, string code);

        string CreateUserStamp(string domain, UserStamp obj);

        void UpdateUserStamp(string domain, UserStamp obj);

        void DeleteUserStamp(string domain, string userCode, string code);
    }

    /// <summary>
    /// Creates principal adapters.
    /// </summary>
    public interface IPrincipalAdapterProvider
    {
        IPrincipalAdapter CreatePrincipalAdapter(IConfigurationAdapter configurationAdapter);
    }
}
