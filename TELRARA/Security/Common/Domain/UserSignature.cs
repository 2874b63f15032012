namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A signature of a user.
    /// </summary>
    public class UserSignature
    {
        public string Code { get; set; }

        /// <summary>
        /// Links to a user by a code string rather than a UserInfo reference.
        /// </summary>
        public string UserCode { get; set; }

        public string Name { get; set; }

        public string Body { get; set; }
    }
}
