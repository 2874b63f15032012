/*
 * Two small string utilities: one reverses a string's UTF-16 code units, and the other removes
 * every character outside ASCII letters, digits and underscore.
 */
using System;
using System.Text.RegularExpressions;

namespace TELRARA.Framework.Util
{
    public static class StringHelper
    {
        public static string ReverseString(string s)
        {
            // Reverses code units one by one; a null argument throws NullReferenceException here.
            char[] chars = s.ToCharArray();
            Array.Reverse(chars);
            return new string(chars);
        }

        private static readonly Regex stripBadCharsRegex = new Regex(@"[^a-zA-Z0-9_]");

        /// <summary>
        /// Strips the punctuation characters in a string
        /// </summary>
        /// <example>
        /// <code>StringHelper.StripBadChars("rgfd#%^4f!")</code>
        /// Returns "rgfd4f"
        /// </example>
        public static string StripBadChars(string s)
        {
            ValidationHelper.ValidateNotNullString(s, "s");
            return stripBadCharsRegex.Replace(s, "");
        }
    }
}
