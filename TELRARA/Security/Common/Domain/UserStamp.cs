namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A stamp of a user.
    /// </summary>
    public class UserStamp
    {
        public string Code { get; set; }

        /// <summary>
        /// The user is held as a code string, as in UserSignature.
        /// </summary>
        public string UserCode { get; set; }

        public string Name { get; set; }

        public string Uri { get; set; }
    }
}
