namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The status of a user (the Oracle adapter stores Disabled as 0, Active as 1).
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// Value 0, so an unset Status reads as Disabled.
        /// </summary>
        Disabled = 0,
        Active = 1
    }
}
