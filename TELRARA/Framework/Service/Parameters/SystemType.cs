namespace TELRARA.Framework.Service.Parameters
{
    /// <summary>
    /// System types enum
    /// </summary>
    public enum SystemType
    {
        /// <summary>
        /// Type text
        /// </summary>
        btype_text = 0,

        /// <summary>
        /// The emum large text value
        /// </summary>
        btype_large_text = 1,

        /// <summary>
        /// The enum integer value
        /// </summary>
        btype_integer = 2,

        /// <summary>
        /// The enum number value
        /// </summary>
        btype_number = 3,

        /// <summary>
        /// The enum currency value
        /// </summary>
        btype_currency = 4,

        /// <summary>
        /// The enum picture value
        /// </summary>
        btype_picture = 5,

        /// <summary>
        /// The enum date value
        /// </summary>
        btype_date = 6,

        /// <summary>
        /// The enum time value
        /// </summary>
        btype_time = 7
    }
}
