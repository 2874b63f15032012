namespace TELRARA.Framework.Service.Configuration
{
    /// <summary>
    /// Search option enum
    /// </summary>
    public enum SearchOption
    {
        /// <summary>
        /// Equal option
        /// </summary>
        EQUAL,

        /// <summary>
        /// Greater option
        /// </summary>
        GREATER,

        /// <summary>
        /// Less option
        /// </summary>
        LESS,

        /// <summary>
        /// Like option
        /// </summary>
        LIKE,

        /// <summary>
        /// Between option
        /// </summary>
        BETWEEN,

        /// <summary>
        /// In option
        /// </summary>
        IN
    }
}
