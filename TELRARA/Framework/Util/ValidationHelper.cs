/*
 * Argument guards that throw ArgumentNullException or ArgumentOutOfRangeException, with localized
 * messages built from the parameter name.
 */
using System;

using TELRARA.Framework.Localization;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// Argument checks shared by the framework and the services.
    /// </summary>
    public static class ValidationHelper
    {
        public static void ValidateNotNullString(string value, string name)
        {
            // An empty string counts as missing and also raises ArgumentNullException.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException(name, Messages.Util_ParameterCannotBeNullFormat(name));
            }
        }

        public static void ValidateNotNullObject(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name, Messages.Util_ParameterCannotBeNullFormat(name));
            }
        }

        public static void ValidateMaxLength(string value, int maxLength, string name)
        {
            ValidateNotNullString(value, name);
            // The missing-value check runs first, so ValidateMaxLength rejects null or empty
            // before it looks at the length.
            ValidateNullOrMaxLength(value, maxLength, name);
        }

        public static void ValidateNullOrMaxLength(string value, int maxLength, string name)
        {
            // Null passes here; only a length above maxLength fails, so a string exactly maxLength
            // long is accepted.
            if (value != null && value.Length > maxLength)
            {
                throw new ArgumentOutOfRangeException(name, Messages.Util_ParameterLengthShouldBeLessFormat(name, maxLength));
            }
        }
    }
}
