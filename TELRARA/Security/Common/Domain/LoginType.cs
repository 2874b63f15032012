namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// How a login authenticates (stored as its int value).
    /// </summary>
    public enum LoginType
    {
        /// <summary>
        /// Stored as int, so renumbering these values changes the meaning of stored logins.
        /// </summary>
        Membership = 0,
        Basic = 1
    }
}
