namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// Where a user or group comes from: created in the security services or brought in automatically.
    /// </summary>
    public enum Source
    {
        /// <summary>
        /// Value 0, so an unset Source reads as Braverex.
        /// </summary>
        Braverex = 0,
        Automatic = 1
    }
}
