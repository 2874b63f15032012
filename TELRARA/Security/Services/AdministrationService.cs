/*
 * Provides administration operations over domains, domain logins, users, groups, roles, grants,
 * access subjects, pools, signatures and stamps. Nearly every public method follows the same path:
 * check its arguments, ask one of four injected providers for an adapter built from the base
 * class's configuration, forward the call, and on any exception call the base HandleException
 * before rethrowing. A few methods coordinate two adapters. User create, update and delete reach
 * the authentication adapter before the principal adapter, and the auth-user reads join principal
 * data with a login type looked up through the domain adapter. New domains, groups, roles,
 * signatures and stamps get GUID-string codes from one protected helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Framework.Security;
using TELRARA.Security.Exceptions;
using TELRARA.Framework.Util;

namespace TELRARA.Security.Services
{
    /// <summary>
    /// The class holds only the four providers and keeps no adapter between calls. Subclasses can
    /// change argument rules through the protected virtual Validate methods and can change adapter
    /// creation through the protected virtual Get...Adapter methods.
    /// </summary>
    public class AdministrationService : BaseService
    {
        #region Private Members

        /// <summary>
        /// Provider behind GetPrincipalAdapter. It backs users, groups, roles, grants, access
        /// subjects, pools, signatures and stamps.
        /// </summary>
        IPrincipalAdapterProvider _principalAdapterProvider;
        /// <summary>
        /// Provider behind GetDomainAdapter. It is used for domains and domain logins, and for
        /// every login-type lookup that decides which authentication steps a user operation takes.
        /// </summary>
        IDomainAdapterProvider _domainAdapterProvider;
        /// <summary>
        /// Provider behind GetAuthAdapter. It is reached only from CreateUser, ChangePassword,
        /// UpdateUser and DeleteUser, and only when the user's login type calls for the
        /// authentication step.
        /// </summary>
        IAuthenticationAdapterProvider _authenticationAdapterProvider;
        /// <summary>
        /// Provider behind GetMessagingAdapter, which only SyncronizeActiveDirectory uses.
        /// </summary>
        IMessagingAdapterProvider _messagingAdapterProvider;

        #endregion Private Members

        #region Internal Properties

        /// <summary>
        /// The internal setters let code in the same assembly replace a provider after
        /// construction. Every later Get...Adapter call then uses the replacement.
        /// </summary>
        internal IPrincipalAdapterProvider PrincipalAdapterProvider
        {
            get { return _principalAdapterProvider; }
            set { _principalAdapterProvider = value; }
        }

        internal IDomainAdapterProvider DomainAdapterProvider
        {
            get { return _domainAdapterProvider; }
            set { _domainAdapterProvider = value; }
        }

        internal IAuthenticationAdapterProvider AuthenticationAdapterProvider
        {
            get { return _authenticationAdapterProvider; }
            set { _authenticationAdapterProvider = value; }
        }

        internal IMessagingAdapterProvider MessagingAdapterProvider
        {
            get { return _messagingAdapterProvider; }
            set { _messagingAdapterProvider = value; }
        }

        #endregion Internal Properties

        #region Constructors

        /// <summary>
        /// All four providers are checked before any is assigned, so a missing provider fails here
        /// rather than at the first call that needs its adapter. The configuration adapter goes to
        /// BaseService, and each Get...Adapter method passes GetConfigurationAdapter() back to its
        /// provider.
        /// </summary>
        public AdministrationService(
             IConfigurationAdapter configurationAdapter,
             IPrincipalAdapterProvider principalAdapterProvider,
             IDomainAdapterProvider domainAdapterProvider,
             IAuthenticationAdapterProvider authenticationAdapterProvider,
            IMessagingAdapterProvider messagingAdapterProvider
            )
            : base(configurationAdapter)
        {
            ValidationHelper.ValidateNotNullObject(principalAdapterProvider, "principalAdapterProvider");
            ValidationHelper.ValidateNotNullObject(domainAdapterProvider, "domainAdapterProvider");
            ValidationHelper.ValidateNotNullObject(authenticationAdapterProvider, "authenticationAdapterProvider");
            ValidationHelper.ValidateNotNullObject(messagingAdapterProvider, "messagingAdapterProvider");

            PrincipalAdapterProvider = principalAdapterProvider;
            DomainAdapterProvider = domainAdapterProvider;
            AuthenticationAdapterProvider = authenticationAdapterProvider;
            MessagingAdapterProvider = messagingAdapterProvider;
        }

        #endregion Constructors

        #region Public Methods

        #region Domain

        /// <summary>
        /// The argument check runs before the try block, so a null DomainInfo reaches the caller
        /// without passing through HandleException. Every public method in this class keeps its
        /// argument checks outside the try in the same way.
        /// </summary>
        public string CreateDomain(DomainInfo domain)
        {
            ValidateDomainInfo(domain);

            try
            {
                IDomainAdapter domainAdapter = GetDomainAdapter();
                // Only a null or empty Code is replaced, and a caller-supplied code is kept. The
                // generated code is written into the caller's DomainInfo before the adapter call,
                // so the caller's object holds it afterwards whatever the adapter does.
                if (String.IsNullOrEmpty(domain.Code))
                {
                    domain.Code = GenerateCode();
                }
                return domainAdapter.CreateDomain(domain);
            }
            catch (Exception ex)
            {
                // The base HandleException sees the exception first. The bare throw then rethrows
                // the same exception object with its original stack trace, unless HandleException
                // throws something itself. Every catch block below follows this pattern.
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// ValidateDomain does nothing in this class, so any value reaches the domain adapter
        /// unless a subclass overrides the hook.
        /// </summary>
        public void DeleteDomain(string domain)
        {
            ValidateDomain(domain);

            try
            {
                IDomainAdapter domainAdapter = GetDomainAdapter();
                domainAdapter.DeleteDomain(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #region DomainLogin

        /// <summary>
        /// Only the domain passes through the overridable hook. The login and loginType go to the
        /// domain adapter as given, and the adapter's string result is returned unchanged.
        /// </summary>
        public string CreateDomainLogin(string domain, string login, LoginType loginType)
        {
            ValidateDomain(domain);

            try
            {
                IDomainAdapter domainAdapter = GetDomainAdapter();
                return domainAdapter.CreateDomainLogin(domain, login, loginType);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Both hooks are empty in this class, so the domain adapter decides how an unknown domain
        /// or login is handled.
        /// </summary>
        public void DeleteDomainLogin(string domain, string login)
        {
            ValidateDomain(domain);
            ValidateLogin(login);

            try
            {
                IDomainAdapter domainAdapter = GetDomainAdapter();
                domainAdapter.DeleteDomainLogin(domain, login);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// This is the same domain-adapter lookup that GetAuthUser, both GetAuthUsers overloads and
        /// DeleteUser use to pick a login type. Unlike the empty ValidateLogin hook, this path runs
        /// the not-null string check on the login.
        /// </summary>
        public LoginType GetLoginType(string login)
        {
            ValidationHelper.ValidateNotNullString(login, "login");
            try
            {
                IDomainAdapter domainAdapter = GetDomainAdapter();
                return domainAdapter.GetLoginTypeByLogin(login);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion DomainLogin

        /// <summary>
        /// Override point. The base check rejects only a null DomainInfo, which CreateDomain needs
        /// before it reads domain.Code.
        /// </summary>
        protected virtual void ValidateDomainInfo(DomainInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
        }

        /// <summary>
        /// Empty hook. DeleteDomain, CreateDomainLogin, DeleteDomainLogin, DeleteUser, DeleteGroup
        /// and DeleteRole all call it, so one override adds checks to all six at once.
        /// </summary>
        protected virtual void ValidateDomain(string domain)
        {
        }

        /// <summary>
        /// Empty hook, called only by DeleteDomainLogin.
        /// </summary>
        protected virtual void ValidateLogin(string login)
        {
        }
        #endregion Domain

        #region Role

        /// <summary>
        /// Takes no domain and runs no argument check. The principal adapter's tenant-wide role
        /// list is returned as the adapter gives it.
        /// </summary>
        public IEnumerable<RoleInfo> GetTenantRoles()
        {
            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetTenantRoles();
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// This is the group-only tenant lookup, which takes no domain. RevokeRolesFromGroup also
        /// uses it to decide which roles to revoke.
        /// </summary>
        public IEnumerable<RoleInfo> GetTenantGroupRoles(string group)
        {
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetTenantGroupRoles(group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// This is the user-only tenant lookup, which takes no domain. RevokeRolesFromUser uses it
        /// to decide which roles to revoke.
        /// </summary>
        public IEnumerable<RoleInfo> GetTenantUserRoles(string user)
        {
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetTenantUserRoles(user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Role

        #region Users

        #region Get

        /// <summary>
        /// The user argument is the key that the principal adapter's GetUser takes. DeleteUser
        /// passes its code argument through this same adapter call.
        /// </summary>
        public UserInfo GetUser(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUser(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Joins two sources. First it reads the principal user, then it looks up the login type by
        /// that user's Login through the domain adapter. The AuthInfo built here carries only
        /// Username and LoginType, and its other members keep their defaults. UpdateUser relies on
        /// this method to learn the stored login type.
        /// </summary>
        public AuthUserInfo GetAuthUser(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                UserInfo userInfo = principalAdapter.GetUser(domain, user);

                IDomainAdapter domainAdapter = GetDomainAdapter();
                LoginType type = domainAdapter.GetLoginTypeByLogin(userInfo.Login);

                return new AuthUserInfo()
                {
                    AuthInfo = new AuthInfo()
                    {
                        Username = userInfo.Login,
                        LoginType = type
                    },
                    UserInfo = userInfo
                };
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the profile from the principal adapter. The profile is a separate type from
        /// UserInfo and is written back through UpdateUserProfile or UpdateUserPhoto.
        /// </summary>
        public UserProfileInfo GetUserProfile(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserProfile(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Keyed by login rather than by user key, matching UpdateUserPreferenceByLogin.
        /// </summary>
        public UserPreferenceInfo GetUserPreferenceByLogin(string domain, string login)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserPreferenceByLogin(domain, login);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Plain principal read. GetAuthUsers builds on the same call and adds a login type to each
        /// entry.
        /// </summary>
        public IEnumerable<UserInfo> GetUsers(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUsers(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Builds one flat AuthUserInfo2 per user by copying UserInfo members and adding the login
        /// type. This costs one domain-adapter lookup per user, so 3 users mean 1 principal read
        /// and 3 GetLoginTypeByLogin calls. A null or empty user list gives an empty list, not
        /// null.
        /// </summary>
        public IEnumerable<AuthUserInfo2> GetAuthUsers(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                List<AuthUserInfo2> result = new List<AuthUserInfo2>();
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                IEnumerable<UserInfo> users = principalAdapter.GetUsers(domain);

                if (users != null)
                {
                    // The domain adapter is requested only when the principal adapter returned a
                    // list to look up.
                    IDomainAdapter domainAdapter = GetDomainAdapter();
                    // The two Select calls are lazy, but AddRange enumerates them at once. So
                    // every login-type lookup runs inside this try, and any failure among them
                    // reaches HandleException. Only the members assigned in the second projection
                    // are copied into AuthUserInfo2.
                    result.AddRange(users.Select(userInfo => new
                    {
                        userInfo = userInfo,
                        loginType = domainAdapter.GetLoginTypeByLogin(userInfo.Login)
                    }).Select(
                    x => new AuthUserInfo2()
                    {
                        Code = x.userInfo.Code,
                        Profile = x.userInfo.Profile,
                        Login = x.userInfo.Login,
                        Name = x.userInfo.Name,
                        AccessSubjectId = x.userInfo.AccessSubjectId,
                        CreatedDate = x.userInfo.CreatedDate,
                        ModifiedDate = x.userInfo.ModifiedDate,
                        CreatedBy = x.userInfo.CreatedBy,
                        ModifiedBy = x.userInfo.ModifiedBy,
                        Source = x.userInfo.Source,
                        Status = x.userInfo.Status,
                        LoginType = x.loginType
                    }));
                }


                return result;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Same join as the list overload, but the principal adapter applies the search criteria
        /// and reports the total. totalCount is passed through exactly as the adapter sets it and
        /// is not recomputed from the returned list.
        /// </summary>
        public IEnumerable<AuthUserInfo2> GetAuthUsers(string domain,
            SearchUsersInfo info, out int totalCount)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                List<AuthUserInfo2> result = new List<AuthUserInfo2>();
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                // The out parameter is assigned by this adapter call. If the call throws, the
                // exception propagates and the caller receives no count.
                IEnumerable<UserInfo> users = principalAdapter.GetUsers(domain, info, out totalCount);

                if (users != null)
                {
                    IDomainAdapter domainAdapter = GetDomainAdapter();
                    result.AddRange(users.Select(userInfo => new
                    {
                        userInfo = userInfo,
                        loginType = domainAdapter.GetLoginTypeByLogin(userInfo.Login)
                    }).Select(
                    x => new AuthUserInfo2()
                    {
                        Code = x.userInfo.Code,
                        Profile = x.userInfo.Profile,
                        Login = x.userInfo.Login,
                        Name = x.userInfo.Name,
                        AccessSubjectId = x.userInfo.AccessSubjectId,
                        CreatedDate = x.userInfo.CreatedDate,
                        ModifiedDate = x.userInfo.ModifiedDate,
                        CreatedBy = x.userInfo.CreatedBy,
                        ModifiedBy = x.userInfo.ModifiedBy,
                        Source = x.userInfo.Source,
                        Status = x.userInfo.Status,
                        LoginType = x.loginType
                    }));
                }


                return result;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Looks the user up by login name rather than by the key GetUser takes, and returns the
        /// principal adapter's result unchanged.
        /// </summary>
        public UserInfo GetUserByLogin(string domain, string login)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserByLogin(domain, login);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        public UserInfo GetUserByEmail(string domain, string email)
        {
            ValidationHelper.ValidateNotNullString(email, "email");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserByEmail(domain, email);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Get

        #region Create/Update/Delete

        /// <summary>
        /// Creation happens in two stages. For a Membership login, the authentication adapter first
        /// creates the credential record from AuthInfo's username, password, email, question and
        /// answer, with the status taken from UserInfo. The principal adapter then creates the user
        /// record, and its string result is returned. Other login types skip the first stage.
        /// </summary>
        public string CreateUser(string domain, AuthUserInfo info)
        {
            ValidateAuthUserInfo(info);

            try
            {
                bool createMembershipUser = false;

                // Create membership user
                if (info.AuthInfo.LoginType == LoginType.Membership)
                {
                    IAuthenticationAdapter authAdapter = GetAuthAdapter();
                    createMembershipUser = authAdapter.CreateUser(domain, info.AuthInfo.Username,
                        info.AuthInfo.Password, info.AuthInfo.Email, info.AuthInfo.PasswordQuestion,
                        info.AuthInfo.PasswordAnswer, info.AuthInfo.LoginType, info.UserInfo.Status);

                    // A false result from the authentication adapter stops the create before the
                    // principal create is called. The exception message names the username.
                    if (!createMembershipUser)
                    {
                        throw new MembershipCreateUserFailedException(
                            string.Format("Membership create user failed. Username - {0}", info.AuthInfo.Username));
                    }
                }

                // Create principal user
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                string result = principalAdapter.CreateUser(domain, info.UserInfo);

                return result;
            }
            catch (MembershipCreateUserFailedException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Only Membership logins reach the authentication adapter. For any other login type
        /// nothing is called and false is returned, so a false result can mean either that the
        /// adapter refused the change or that the type is not handled here. ignoreOldPassword is
        /// both forwarded to the adapter and used to relax validation.
        /// </summary>
        public bool ChangePassword(string domain, ChangePasswordInfo info, bool ignoreOldPassword)
        {
            ValidateChangePasswordInfo(info, ignoreOldPassword);

            try
            {
                bool result = false;
                if (info.LoginType == LoginType.Membership)
                {
                    IAuthenticationAdapter authAdapter = GetAuthAdapter();
                    result = authAdapter.ChangePassword(domain, info.Username,
                        info.OldPassword, info.NewPassword, info.LoginType, ignoreOldPassword);
                }

                return result;
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// First reads the stored auth user through GetAuthUser, which also applies that method's
        /// not-null checks to domain and user. The login type therefore comes from the stored
        /// login, not from info. For Membership and Basic logins, the authentication adapter
        /// receives the AuthUserInfo with its UserInfo replaced by info before the principal record
        /// is updated. Other login types update only the principal record.
        /// </summary>
        public void UpdateUser(string domain, string user, UserInfo info)
        {
            ValidateUserInfo(info);

            try
            {
                AuthUserInfo authUser = GetAuthUser(domain, user);

                if (authUser.AuthInfo.LoginType == LoginType.Membership
                    || authUser.AuthInfo.LoginType == LoginType.Basic)
                {
                    authUser.UserInfo = info;
                    IAuthenticationAdapter authAdapter = GetAuthAdapter();
                    authAdapter.UpdateUser(domain, authUser);
                }

                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateUser(domain, user, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Writes the profile through the principal adapter only. No authentication adapter is
        /// involved for any login type.
        /// </summary>
        public void UpdateUserProfile(string domain, string user, UserProfileInfo info)
        {
            ValidateUserProfileInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateUserProfile(domain, user, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Takes the same UserProfileInfo type as UpdateUserProfile but calls the principal
        /// adapter's separate photo update. Which members it writes is left to that adapter.
        /// </summary>
        public void UpdateUserPhoto(string domain, string user, UserProfileInfo info)
        {
            ValidateUserProfileInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateUserPhoto(domain, user, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Counterpart of GetUserPreferenceByLogin and keyed the same way. Only the preference
        /// object is checked before the principal adapter call.
        /// </summary>
        public void UpdateUserPreferenceByLogin(string domain, string login, UserPreferenceInfo info)
        {
            ValidateUserPreferenceInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateUserPreferenceByLogin(domain, login, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// The code argument is the key given to GetUser and to the final principal delete, while
        /// the authentication adapter receives the stored Login. The login type is read before
        /// anything is removed. For Membership users the credential record is deleted first and the
        /// principal record last.
        /// </summary>
        public void DeleteUser(string domain, string code)
        {
            ValidateDomain(domain);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();

                UserInfo user = principalAdapter.GetUser(domain, code);

                IDomainAdapter domainAdapter = GetDomainAdapter();
                LoginType type = domainAdapter.GetLoginTypeByLogin(user.Login);

                // Delete membership user
                if (type == LoginType.Membership)
                {
                    IAuthenticationAdapter authAdapter = GetAuthAdapter();

                    bool result = authAdapter.DeleteUser(domain, user.Login, type);
                    // A false result stops before the principal delete, so the principal user
                    // stays in place. The message carries the code passed in, not the login. This
                    // exception is not singled out by its own catch, so it passes through
                    // HandleException like any other.
                    if (!result)
                    {
                        throw new MembershipDeleteUserFailedException(
                            string.Format("Membership delete user failed. Username - {0}", code));
                    }
                }

                // Delete principal user
                principalAdapter.DeleteUser(domain, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Create/Update/Delete

        /// <summary>
        /// Domain-scoped role read for one user. GetTenantUserRoles is the user-only form without a
        /// domain.
        /// </summary>
        public IEnumerable<RoleInfo> GetUserRoles(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserRoles(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Domain-scoped group read. RevokeGroupsFromUser uses the same adapter call to list the
        /// groups it will revoke.
        /// </summary>
        public IEnumerable<GroupInfo> GetUserGroups(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserGroups(domain, user);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns its result only through the out parameter, which the principal adapter's
        /// login-keyed lookup fills. dict holds whatever collection that adapter assigns.
        /// </summary>
        public void GetUserAccessSubjects(string domain, string login,
            out AccessSubjectEntryCollection dict)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(login, "login");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.GetUserAccessSubjectsByLogin(domain, login, out dict);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Hands the token and domain to the messaging adapter's send call and returns when that
        /// call returns. It runs no argument checks and produces no result.
        /// </summary>
        public void SyncronizeActiveDirectory(SecurityToken token, string domain)
        {
            try
            {
                IMessagingAdapter messagingAdapter = GetMessagingAdapter();
                messagingAdapter.SendSyncronizeActiveDirectory(token, domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #region Validation

        /// <summary>
        /// Used by UpdateUser. The base check rejects only null, and overrides can add field rules.
        /// </summary>
        protected virtual void ValidateUserInfo(UserInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "UserInfo");
        }

        /// <summary>
        /// Shared by UpdateUserProfile and UpdateUserPhoto, so an override applies to both.
        /// </summary>
        protected virtual void ValidateUserProfileInfo(UserProfileInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "UserProfileInfo");
        }

        /// <summary>
        /// Used only by UpdateUserPreferenceByLogin.
        /// </summary>
        protected virtual void ValidateUserPreferenceInfo(UserPreferenceInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "UserPreferenceInfo");
        }

        /// <summary>
        /// Checks run in this order so that AuthInfo and UserInfo are read only after info itself
        /// is known to be non-null. CreateUser then reads members of both without further checks.
        /// </summary>
        protected virtual void ValidateAuthUserInfo(AuthUserInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "AuthUserInfo");
            ValidationHelper.ValidateNotNullObject(info.AuthInfo, "AuthInfo");
            ValidationHelper.ValidateNotNullObject(info.UserInfo, "UserInfo");
        }

        /// <summary>
        /// Username and NewPassword are always required, and OldPassword only when
        /// ignoreOldPassword is false. For example, a null OldPassword with ignoreOldPassword true
        /// passes. The same info with false fails here, before any adapter is requested.
        /// </summary>
        protected virtual void ValidateChangePasswordInfo(ChangePasswordInfo info, bool ignoreOldPassword)
        {
            ValidationHelper.ValidateNotNullObject(info, "ChangePasswordInfo");
            ValidationHelper.ValidateNotNullString(info.Username, "Username");
            ValidationHelper.ValidateNotNullString(info.NewPassword, "NewPassword");

            if (ignoreOldPassword == false)
            {
                ValidationHelper.ValidateNotNullString(info.OldPassword, "OldPassword");
            }
        }

        #endregion Validation

        #endregion Users

        #region Group

        #region Get

        /// <summary>
        /// Single group read, keyed by the group argument within the domain.
        /// </summary>
        public GroupInfo GetGroup(string domain, string group)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetGroup(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Unfiltered list of a domain's groups, returned as the principal adapter gives it.
        /// </summary>
        public IEnumerable<GroupInfo> GetGroups(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetGroups(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// The search object must be non-null before the principal adapter applies it. totalCount
        /// is set by the adapter and passed through unchanged.
        /// </summary>
        public IEnumerable<GroupInfo> GetGroups(
            string domain,
            SearchGroupsInfo info,
            out int totalCount)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(info, "info");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetGroups(domain, info, out totalCount);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Get

        #region Create/Update/Delete

        /// <summary>
        /// Same code rule as CreateDomain. A null or empty Code becomes a new GUID string, written
        /// into the caller's GroupInfo before the principal create. A supplied code is kept.
        /// </summary>
        public string CreateGroup(string domain, GroupInfo info)
        {
            ValidateGroupInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                if (String.IsNullOrEmpty(info.Code))
                {
                    info.Code = GenerateCode();
                }
                return principalAdapter.CreateGroup(domain, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// The group argument selects the stored group, and info carries the new values. Both go to
        /// the principal adapter unchanged.
        /// </summary>
        public void UpdateGroup(string domain, string group, GroupInfo info)
        {
            ValidateGroupInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateGroup(domain, group, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Only the domain passes through the ValidateDomain hook. groupname goes to the principal
        /// adapter as given.
        /// </summary>
        public void DeleteGroup(string domain, string groupname)
        {
            ValidateDomain(domain);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.DeleteGroup(domain, groupname);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the users the principal adapter returns for the group within the domain.
        /// </summary>
        public IEnumerable<UserInfo> GetGroupUsers(string domain, string group)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetGroupUsers(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Domain-scoped group role read. GetTenantGroupRoles is the group-only form.
        /// </summary>
        public IEnumerable<RoleInfo> GetGroupRoles(string domain, string group)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetGroupRoles(domain, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reverse direction of GetGroupRoles: it starts from a role and reads the groups the
        /// adapter links to it.
        /// </summary>
        public IEnumerable<GroupInfo> GetRoleGroups(string domain, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(role, "role");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetRoleGroups(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Starts from a role and reads the users the principal adapter links to it within the
        /// domain.
        /// </summary>
        public IEnumerable<UserInfo> GetRoleUsers(string domain, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(role, "role");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetRoleUsers(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Create/Update/Delete

        /// <summary>
        /// Shared by CreateGroup and UpdateGroup. Rejecting null here is what lets CreateGroup read
        /// and set info.Code.
        /// </summary>
        protected virtual void ValidateGroupInfo(GroupInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
        }

        #endregion Group

        #region Role

        #region Get

        /// <summary>
        /// Single role read, keyed by the role argument within the domain.
        /// </summary>
        public RoleInfo GetRole(string domain, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(role, "role");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetRole(domain, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Unfiltered list of a domain's roles.
        /// </summary>
        public IEnumerable<RoleInfo> GetRoles(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetRoles(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// As with the group search, the search object must be non-null, and totalCount is passed
        /// through exactly as the principal adapter sets it.
        /// </summary>
        public IEnumerable<RoleInfo> GetRoles(
            string domain,
            SearchRolesInfo info,
            out int totalCount)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(info, "info");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetRoles(domain, info, out totalCount);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }
        #endregion Get

        #region Create/Update/Delete

        /// <summary>
        /// Role codes have two parts. When Code is null or empty, LocalCode gets a new GUID string
        /// g and Code becomes environment, an underscore, then g. For example, environment "ENV"
        /// gives LocalCode g and Code "ENV_g". A null environment concatenates as empty and gives
        /// "_g". A supplied Code is kept, and LocalCode is left as the caller set it.
        /// </summary>
        public string CreateRole(string domain, string environment, RoleInfo info)
        {
            ValidateRoleInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                if (string.IsNullOrEmpty(info.Code))
                {
                    info.LocalCode = GenerateCode();
                    info.Code = environment + "_" + info.LocalCode;
                }
                // The environment is also passed to the principal adapter on its own, whether or
                // not the code was generated here.
                return principalAdapter.CreateRole(domain, environment, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        public void UpdateCode(string code, string localCode, params string[] args)
        {
            if (string.IsNullOrEmpty(code))
            {
                code = GenerateCode();
            }

            localCode = code;

            if (args != null && args.Length > 0)
            {
                code = string.Join("_", args) + "_" + localCode;
            }
        }

        /// <summary>
        /// The role argument selects the stored role, and info carries the new values. No code is
        /// generated on update.
        /// </summary>
        public void UpdateRole(string domain, string role, RoleInfo info)
        {
            ValidateRoleInfo(info);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateRole(domain, role, info);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Only the domain goes through the ValidateDomain hook. rolename goes to the adapter as
        /// given.
        /// </summary>
        public void DeleteRole(string domain, string rolename)
        {
            ValidateDomain(domain);

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.DeleteRole(domain, rolename);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Create/Update/Delete

        /// <summary>
        /// Rejecting null here lets CreateRole read info.Code and write Code and LocalCode.
        /// </summary>
        protected virtual void ValidateRoleInfo(RoleInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
        }

        #endregion Role

        #region GrantRevoke

        #region Grant

        /// <summary>
        /// All three names must pass the not-null check before the principal adapter is asked to
        /// grant the group to the user.
        /// </summary>
        public void GrantGroupToUser(string domain, string user, string group)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.GrantGroupToUser(domain, user, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// The checks run role before group, but the principal adapter receives group before role,
        /// in the same order as this method's parameters.
        /// </summary>
        public void GrantRoleToGroup(string domain, string group, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(role, "role");
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.GrantRoleToGroup(domain, group, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Grants the role to the user directly. No group takes part in this call.
        /// </summary>
        public void GrantRoleToUser(string domain, string user, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");
            ValidationHelper.ValidateNotNullString(role, "role");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.GrantRoleToUser(domain, user, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Grant

        #region Revoke

        /// <summary>
        /// Single revoke. RevokeGroupsFromUser repeats this adapter call once for every group.
        /// </summary>
        public void RevokeGroupFromUser(string domain, string user, string group)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.RevokeGroupFromUser(domain, user, group);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the user's groups in this domain, then revokes each by its Code with one adapter
        /// call per group. A user in 4 groups causes 1 read and 4 revoke calls, and a null list
        /// revokes nothing. The calls are separate, so a failure partway through leaves the earlier
        /// revocations in effect.
        /// </summary>
        public void RevokeGroupsFromUser(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();

                IEnumerable<GroupInfo> groups = principalAdapter.GetUserGroups(domain, user);
                if (groups != null)
                {
                    foreach (GroupInfo group in groups)
                    {
                        principalAdapter.RevokeGroupFromUser(domain, user, group.Code);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Single revoke of one role from one group. RevokeRolesFromGroup repeats this adapter call
        /// for every role it finds.
        /// </summary>
        public void RevokeRoleFromGroup(string domain, string group, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");
            ValidationHelper.ValidateNotNullString(role, "role");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.RevokeRoleFromGroup(domain, group, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Lists the group's roles with the group-only tenant lookup, then revokes each by its role
        /// Code within the given domain. Each revoke is its own adapter call, and a null list
        /// revokes nothing.
        /// </summary>
        public void RevokeRolesFromGroup(string domain, string group)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(group, "group");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();

                IEnumerable<RoleInfo> roles = principalAdapter.GetTenantGroupRoles(group);
                if (roles != null)
                {
                    foreach (RoleInfo role in roles)
                    {
                        principalAdapter.RevokeRoleFromGroup(domain, group, role.Code);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Single revoke of one directly granted role. RevokeRolesFromUser repeats this adapter
        /// call for every role it finds.
        /// </summary>
        public void RevokeRoleFromUser(string domain, string user, string role)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");
            ValidationHelper.ValidateNotNullString(role, "role");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.RevokeRoleFromUser(domain, user, role);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Lists roles with the user-only tenant lookup and revokes each by Code within the given
        /// domain. Only roles that this lookup returns are touched, one adapter call at a time, and
        /// a null list revokes nothing.
        /// </summary>
        public void RevokeRolesFromUser(string domain, string user)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(user, "user");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();

                IEnumerable<RoleInfo> roles = principalAdapter.GetTenantUserRoles(user);
                if (roles != null)
                {
                    foreach (RoleInfo role in roles)
                    {
                        principalAdapter.RevokeRoleFromUser(domain, user, role.Code);
                    }
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Revoke

        #endregion GrantRevoke

        #region Subject/Pool

        /// <summary>
        /// Returns an array rather than an enumerable, straight from the principal adapter.
        /// </summary>
        public AccessSubjectInfo[] GetAccessSubjects(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetAccessSubjects(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Like GetAccessSubjects, returns the principal adapter's array for the domain unchanged.
        /// </summary>
        public PoolInfo[] GetPools(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetPools(domain);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Subject/Pool

        #region Signature

        /// <summary>
        /// Signatures are keyed by the owning userCode within a domain. This lists every signature
        /// the adapter returns for one user.
        /// </summary>
        public IEnumerable<UserSignature> GetUserSignatures(string domain, string userCode)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(userCode, "userCode");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserSignatures(domain, userCode);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// code selects one signature of the user named by userCode, and all three keys must be
        /// non-null.
        /// </summary>
        public UserSignature GetUserSignature(string domain, string userCode, string code)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(userCode, "userCode");
            ValidationHelper.ValidateNotNullString(code, "code");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserSignature(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Always assigns a new GUID string to Code, replacing any value the caller set, before the
        /// principal create. The caller's object carries that code afterwards. CreateDomain and
        /// CreateGroup, by contrast, keep a supplied code.
        /// </summary>
        public string CreateUserSignature(string domain, UserSignature userSignature)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(userSignature, "userSignature");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                userSignature.Code = GenerateCode();
                return principalAdapter.CreateUserSignature(domain, userSignature);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// No separate user or signature key is passed. The principal adapter receives only the
        /// domain and the signature object.
        /// </summary>
        public void UpdateUserSignature(string domain, UserSignature userSignature)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(userSignature, "userSignature");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateUserSignature(domain, userSignature);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes by the same three keys GetUserSignature reads with.
        /// </summary>
        public void DeleteUserSignature(string domain, string userCode, string code)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(userCode, "userCode");
            ValidationHelper.ValidateNotNullString(code, "code");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.DeleteUserSignature(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Signature

        #region Stamp

        /// <summary>
        /// Stamps follow the same keying as signatures: the owning userCode within a domain.
        /// </summary>
        public IEnumerable<UserStamp> GetUserStamps(string domain, string userCode)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(userCode, "userCode");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserStamps(domain, userCode);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// code selects one stamp of the user named by userCode, and all three keys must be
        /// non-null.
        /// </summary>
        public UserStamp GetUserStamp(string domain, string userCode, string code)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(userCode, "userCode");
            ValidationHelper.ValidateNotNullString(code, "code");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                return principalAdapter.GetUserStamp(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Like CreateUserSignature, this always overwrites Code with a new GUID string before the
        /// principal create, so a caller-set code is never used.
        /// </summary>
        public string CreateUserStamp(string domain, UserStamp userStamp)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(userStamp, "userStamp");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                userStamp.Code = GenerateCode();
                return principalAdapter.CreateUserStamp(domain, userStamp);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// The principal adapter receives only the domain and the stamp object, with no separate
        /// keys.
        /// </summary>
        public void UpdateUserStamp(string domain, UserStamp userStamp)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(userStamp, "userStamp");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.UpdateUserStamp(domain, userStamp);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes by the same three keys GetUserStamp reads with.
        /// </summary>
        public void DeleteUserStamp(string domain, string userCode, string code)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(userCode, "userCode");
            ValidationHelper.ValidateNotNullString(code, "code");

            try
            {
                IPrincipalAdapter principalAdapter = GetPrincipalAdapter();
                principalAdapter.DeleteUserStamp(domain, userCode, code);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        #endregion Stamp

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Guid.NewGuid().ToString() gives the 36-character hyphenated form, 32 hex digits in
        /// groups of 8-4-4-4-12 with no braces, and the result keeps that form. Every call makes a
        /// fresh random GUID, so generated codes differ between calls with overwhelming likelihood.
        /// </summary>
        protected string GenerateCode()
        {
            return Guid.NewGuid().ToString().Replace("{", String.Empty).Replace("}", String.Empty);
        }

        /// <summary>
        /// Asks the provider for a domain adapter on every call and passes it the base class's
        /// configuration adapter. This class stores none of the adapters it receives.
        /// </summary>
        protected virtual IDomainAdapter GetDomainAdapter()
        {
            return DomainAdapterProvider.CreateDomainAdapter(GetConfigurationAdapter());
        }

        /// <summary>
        /// Called afresh wherever a principal adapter is needed. UpdateUser, for example, obtains
        /// one inside GetAuthUser and another for its own update.
        /// </summary>
        protected virtual IPrincipalAdapter GetPrincipalAdapter()
        {
            return PrincipalAdapterProvider.CreatePrincipalAdapter(GetConfigurationAdapter());
        }

        /// <summary>
        /// Reached only from the user create, update, delete and password paths, and only after the
        /// login type has selected the authentication step.
        /// </summary>
        protected virtual IAuthenticationAdapter GetAuthAdapter()
        {
            return AuthenticationAdapterProvider.CreateAuthenticationAdapter(GetConfigurationAdapter());
        }

        /// <summary>
        /// Used only by SyncronizeActiveDirectory, so the messaging provider is consulted nowhere
        /// else in this class.
        /// </summary>
        protected virtual IMessagingAdapter GetMessagingAdapter()
        {
            return MessagingAdapterProvider.CreateMessagingAdapter(GetConfigurationAdapter());
        }
        #endregion Protected Methods

    }

}
