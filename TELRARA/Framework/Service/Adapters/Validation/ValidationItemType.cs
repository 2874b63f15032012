namespace TELRARA.Framework.Service.Adapters.Validation
{
    /// <summary>
    /// Validation item types.
    /// </summary>
    public enum ValidationItemType
    {
        /// <summary>
        /// Information message
        /// </summary>
        Info,

        /// <summary>
        /// Warning message
        /// </summary>
        Warning,

        /// <summary>
        /// Error message
        /// </summary>
        Error,

        /// <summary>
        /// Fatal error
        /// </summary>
        Fatal
    };
}
