namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A login of a domain and the way it authenticates.
    /// </summary>
    public class LoginInfo
    {
        public string Login { get; set; }

        /// <summary>
        /// Defaults to Membership (0) when not set explicitly.
        /// </summary>
        public LoginType LoginType { get; set; }
    }
}
