namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The credentials of a user and the way the user authenticates.
    /// </summary>
    public class AuthInfo
    {
        public string Username { get; set; }

        public string Password { get; set; }

        public string Email { get; set; }

        public string PasswordQuestion { get; set; }

        public string PasswordAnswer { get; set; }

        /// <summary>
        /// Tells which authentication path applies and defaults to Membership (0) when not set.
        /// </summary>
        public LoginType LoginType { get; set; }
    }
}
