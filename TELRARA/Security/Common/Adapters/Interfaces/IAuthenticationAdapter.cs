/*
 * Contract for checking, creating, changing and deleting login credentials per domain, with a
 * provider that builds an implementation from a configuration adapter.
 */
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Authentication adapter: checks and keeps the credentials of the logins.
    /// </summary>
    public interface IAuthenticationAdapter
    {
        /// <summary>
        /// The result says whether the credentials were accepted; token is an out parameter, so
        /// every implementation must assign it on each return.
        /// </summary>
        bool IsAuthenticated(string domain, string username, string password, LoginType loginType, out AuthToken token);

        bool CreateUser(string domain, string username, string password, string email, string passwordQuestion, string passwordAnswer, LoginType loginType, Status status);

        bool ChangePassword(string domain, string username, string oldPassword, string newPassword, LoginType loginType, bool ignoreOldPassword);

        void UpdateUser(string domain, AuthUserInfo authUser);

        /// <summary>
        /// Users are deleted by login and login type, not by user code.
        /// </summary>
        bool DeleteUser(string domain, string login, LoginType type);
    }

    /// <summary>
    /// Creates authentication adapters.
    /// </summary>
    public interface IAuthenticationAdapterProvider
    {
        IAuthenticationAdapter CreateAuthenticationAdapter(IConfigurationAdapter configurationAdapter);
    }
}
