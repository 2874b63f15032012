namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The access an ACL entry gives (stored as its int value; Positive is the name the SQL Server adapter uses for Allow).
    /// </summary>
    public enum AccessType
    {
        Allow = 0,
        Deny = 1,
        /// <summary>
        /// Alias of Allow, so both share value 0 and compare equal.
        /// </summary>
        Positive = Allow
    }
}
