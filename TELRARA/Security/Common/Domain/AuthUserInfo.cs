namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A user with its credentials.
    /// </summary>
    public class AuthUserInfo
    {
        /// <summary>
        /// Either part may be null, and nothing here ties AuthInfo.Username to UserInfo.Login.
        /// </summary>
        public AuthInfo AuthInfo { get; set; }

        public UserInfo UserInfo { get; set; }
    }
}
