namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A request to change the password of a login.
    /// </summary>
    public class ChangePasswordInfo
    {
        public string Username { get; set; }

        public string OldPassword { get; set; }

        public string NewPassword { get; set; }

        /// <summary>
        /// Selects which kind of login has its password changed; defaults to Membership when unset.
        /// </summary>
        public LoginType LoginType { get; set; }
    }
}
