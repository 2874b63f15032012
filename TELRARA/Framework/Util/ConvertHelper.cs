/*
 * Converts loosely typed input (strings, boxed objects and database values) into typed values, and
 * typed values back into strings, bytes and hex. Most conversions come in pairs: the short
 * overload forwards a zero, false, minimum-date or empty default to the fuller overload. The
 * fuller overload returns that default instead of throwing on null, empty or unparsable input.
 * String inputs go through TryParse, while object inputs go through Convert inside a catch-all, so
 * the two families can accept different text for the same target type. The methods share no state
 * and need no call order.
 */
using System;
using System.Globalization;
using System.Text;

namespace TELRARA.Framework.Util
{
    public static class ConvertHelper
    {
        public static int SafeStringToInt(string value)
        {
            return SafeStringToInt(value, 0);
        }

        /// <summary>
        /// Parses with Int32.TryParse under the current culture. Text that is out of range or not a
        /// whole number, such as "3000000000" or "12.5", yields defaultValue, as does null or
        /// empty.
        /// </summary>
        public static int SafeStringToInt(string value, int defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                int result;
                var success = Int32.TryParse(value, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        public static long SafeStringToLong(string value)
        {
            return SafeStringToLong(value, 0);
        }

        public static long SafeStringToLong(string value, long defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                long result;
                var success = Int64.TryParse(value, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        public static bool SafeStringToBool(string value)
        {
            return SafeStringToBool(value, false);
        }

        /// <summary>
        /// Any non-empty text other than "true" in some letter case returns false, so "yes", "1" or
        /// " true" give false, not defaultValue. defaultValue is used only for null or empty input.
        /// </summary>
        public static bool SafeStringToBool(string value, bool defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                if (value.ToLower() == bool.TrueString.ToLower())
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }

            return defaultValue;
        }

        public static byte SafeStringToByte(string value)
        {
            return SafeStringToByte(value, 0);
        }

        /// <summary>
        /// Byte.TryParse rejects anything outside 0 to 255, so "256" or "-1" return defaultValue.
        /// </summary>
        public static byte SafeStringToByte(string value, byte defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                byte result;
                var success = Byte.TryParse(value, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        public static float SafeStringToFloat(string value)
        {
            return SafeStringToFloat(value, 0);
        }

        /// <summary>
        /// Parsing follows the current thread culture's decimal and group separators, so the same
        /// text such as "1,5" can read differently on machines with different cultures.
        /// </summary>
        public static float SafeStringToFloat(string value, float defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                float result;
                var success = float.TryParse(value, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        public static double SafeStringToDouble(string value)
        {
            return SafeStringToDouble(value, 0);
        }

        public static double SafeStringToDouble(string value, double defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                double result;
                var success = Double.TryParse(value, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        public static decimal SafeStringToDecimal(string value)
        {
            return SafeStringToDecimal(value, 0);
        }

        public static decimal SafeStringToDecimal(string value, decimal defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                decimal result;
                var success = Decimal.TryParse(value, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        /// <summary>
        /// Convert.ToString gives an empty string for null and the value's culture-formatted text
        /// otherwise; SafeObjectsToString and StringToTypedValue depend on the null-to-empty
        /// behaviour.
        /// </summary>
        public static string SafeObjectToString(object value)
        {
            return Convert.ToString(value);
        }


        public static int SafeObjectToInt(object value)
        {
            return SafeObjectToInt(value, 0);
        }

        /// <summary>
        /// Convert.ToInt32 accepts numbers, bools and numeric strings, and rounds fractions to the
        /// nearest even integer, so 2.5 becomes 2 and 3.5 becomes 4. Any format, overflow or cast
        /// exception is swallowed and yields defaultValue.
        /// </summary>
        public static int SafeObjectToInt(object value, int defaultValue)
        {
            if (value != null)
            {
                try
                {
                    int result = Convert.ToInt32(value);
                    return result;
                }
                catch
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        public static long SafeObjectToLong(object value)
        {
            return SafeObjectToLong(value, 0);
        }

        public static long SafeObjectToLong(object value, long defaultValue)
        {
            if (value != null)
            {
                try
                {
                    long result = Convert.ToInt64(value);
                    return result;
                }
                catch
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// The compiler picks this overload when the caller passes null or a long? default, so
        /// callers can get null back for missing or unconvertible values instead of a number.
        /// </summary>
        public static long? SafeObjectToLong(object value, long? defaultValue)
        {
            if (value != null)
            {
                try
                {
                    long result = Convert.ToInt64(value);
                    return result;
                }
                catch
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        public static bool SafeObjectToBool(object value)
        {
            return SafeObjectToBool(value, false);
        }

        /// <summary>
        /// Convert.ToBoolean reads "True" or "False" in any case and treats nonzero numbers as
        /// true, unlike SafeStringToBool. Other text throws and is mapped to defaultValue.
        /// </summary>
        public static bool SafeObjectToBool(object value, bool defaultValue)
        {
            if (value == null)
                return defaultValue;

            try
            {
                return Convert.ToBoolean(value);
            }
            catch
            {
                return defaultValue;
            }
        }

        public static float SafeObjectToFloat(object value)
        {
            return SafeObjectToFloat(value, 0);
        }

        /// <summary>
        /// Unlike the other object converters, this goes through the value's string form and
        /// Single.TryParse. A boxed bool therefore becomes "True", which does not parse, and yields
        /// defaultValue.
        /// </summary>
        public static float SafeObjectToFloat(object value, float defaultValue)
        {
            if (value == null)
                return defaultValue;

            float result;
            return Single.TryParse(SafeObjectToString(value), out result) ? result : defaultValue;
        }

        public static double SafeObjectToDouble(object value)
        {
            return SafeObjectToDouble(value, 0);
        }

        public static double SafeObjectToDouble(object value, double defaultValue)
        {
            if (value == null)
                return defaultValue;

            try
            {
                double result = Convert.ToDouble(value);
                return result;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static decimal SafeObjectToDecimal(object value)
        {
            return SafeObjectToDecimal(value, 0);
        }

        public static decimal SafeObjectToDecimal(object value, decimal defaultValue)
        {
            if (value == null)
                return defaultValue;

            try
            {
                decimal result = Convert.ToDecimal(value);
                return result;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static DateTime SafeObjectToDateTime(object value)
        {
            return SafeObjectToDateTime(value, CultureInfo.CurrentCulture);
        }

        public static DateTime SafeObjectToDateTime(object value, CultureInfo culture)
        {
            return SafeObjectToDateTime(value, culture, DateTime.MinValue);
        }

        /// <summary>
        /// Both the format lookup on culture and the conversion sit inside the try. Unparsable
        /// text, non-date types or a null culture all return defaultValue, which the shorter
        /// overloads set to DateTime.MinValue.
        /// </summary>
        public static DateTime SafeObjectToDateTime(object value, CultureInfo culture, DateTime defaultValue)
        {
            if (value == null)
                return defaultValue;
            try
            {
                DateTime result = Convert.ToDateTime(value, culture.DateTimeFormat);
                return result;
            }
            catch
            {
                return defaultValue;
            }
        }

        public static Guid SafeObjectToGuid(object value)
        {
            return SafeObjectToGuid(value, Guid.Empty);
        }

        /// <summary>
        /// A boxed Guid is returned as is. Anything else is cast to string and parsed by the Guid
        /// constructor, so a non-string value fails the cast and returns defaultValue.
        /// </summary>
        public static Guid SafeObjectToGuid(object value, Guid defaultValue)
        {
            if (value == null)
                return defaultValue;
            if (value is Guid)
            {
                return (Guid) value;
            }
            try
            {
                return new Guid((string) value);
            }
            catch
            {
                return defaultValue;
            }
        }


        public static DateTime SafeStringToDateTime(string value)
        {
            return SafeStringToDateTime(value, CultureInfo.CurrentCulture, DateTime.MinValue);
        }

        public static DateTime SafeStringToDateTime(string value, CultureInfo culture)
        {
            return SafeStringToDateTime(value, culture, DateTime.MinValue);
        }

        /// <summary>
        /// DateTimeStyles.None leaves the parsed result with its kind as read and applies no
        /// time-zone adjustment; null, empty or unparsable text returns defaultValue.
        /// </summary>
        public static DateTime SafeStringToDateTime(string value, CultureInfo culture, DateTime defaultValue)
        {
            if (!String.IsNullOrEmpty(value))
            {
                DateTime result;
                var success = DateTime.TryParse(value, culture.DateTimeFormat, DateTimeStyles.None, out result);
                return success ? result : defaultValue;
            }

            return defaultValue;
        }

        public static string SafeDateTimeToString(DateTime date)
        {
            return date.ToString();
        }

        public static string SafeDateTimeToString(DateTime date, string format)
        {
            return date.ToString(format);
        }

        public static string SafeDateTimeToString(DateTime date, CultureInfo culture)
        {
            return date.ToString(culture);
        }

        public static string SafeDateTimeToString(DateTime date, string format, CultureInfo culture)
        {
            return date.ToString(format, culture);
        }

        /// <summary>
        /// Convert.ToInt64 rounds half to even rather than truncating, so 2.5 gives 2, 2.6 gives 3
        /// and 3.5 gives 4.
        /// </summary>
        public static long SafeDoubleToLong(double value)
        {
            return Convert.ToInt64(value);
        }

        public static string SafeIntToString(int value)
        {
            return Convert.ToString(value);
        }

        public static string SafeLongToString(long value)
        {
            return Convert.ToString(value);
        }

        public static string SafeBoolToString(bool value)
        {
            return Convert.ToString(value);
        }

        /// <summary>
        /// Enum.IsDefined with a string matches member names exactly and case-sensitively.
        /// Lowercase "red" for a member Red, or a numeric string like "1", returns defaultValue.
        /// </summary>
        public static T SafeStringToEnum<T>(string text, T defaultValue)
        {
            Type type = ValidateSafeObjectToEnumArgs<T>(defaultValue);

            if (!String.IsNullOrEmpty(text))
            {
                if (Enum.IsDefined(type, text))
                    return (T)Enum.Parse(type, text);
            }

            return defaultValue;
        }

        /// <summary>
        /// Enum.Parse with ignoreCase accepts any letter case and also numeric strings. "5"
        /// therefore parses to the value 5 even if no member has it; only parse failures return
        /// defaultValue.
        /// </summary>
        public static T SafeStringToEnumCaseInsensitive<T>(string text, T defaultValue)
        {
            Type type = ValidateSafeObjectToEnumArgs<T>(defaultValue);

            if (!String.IsNullOrEmpty(text))
            {
                try
                {
                    return (T)Enum.Parse(type, text, true);
                }
                catch
                {
                    return defaultValue;
                }
            }

            return defaultValue;
        }

        public static T SafeIntToEnum<T>(int value, T defaultValue)
        {
            Type type = ValidateSafeObjectToEnumArgs<T>(defaultValue);

            if (Enum.IsDefined(type, value))
                return (T)Enum.ToObject(type, value);

            return defaultValue;
        }

        /// <summary>
        /// An undeclared value, such as a combination of flags no member names, falls back to the
        /// number behind defaultValue.
        /// </summary>
        public static int SafeEnumToInt<T>(T value, T defaultValue)
        {
            Type type = ValidateSafeObjectToEnumArgs<T>(value);

            if (Enum.IsDefined(type, value))
                return (int)Enum.ToObject(typeof(T), value);

            return (int)Enum.ToObject(typeof(T), defaultValue);
        }

        /// <summary>
        /// Null and DBNull, as read from database rows, return defaultValue. A decimal is first
        /// converted to int, because Enum.IsDefined accepts only a name string or a value of the
        /// enum or its underlying type. Other values are passed to Enum.IsDefined directly.
        /// </summary>
        public static T SafeObjectToEnum<T>(object value, T defaultValue)
        {
            Type type = ValidateSafeObjectToEnumArgs<T>(defaultValue);

            if (value == null || value is DBNull)
                return defaultValue;

            if (value.GetType().Name == "Decimal")
            {
                int result = SafeObjectToInt(value);
                if (Enum.IsDefined(type, result))
                {
                    return (T) Enum.ToObject(type, result);
                }
            }
            else
            {
                if (Enum.IsDefined(type, value))
                {
                    return (T)Enum.ToObject(type, value);
                }
            }
            return defaultValue;
        }

        /// <summary>
        /// Throws InvalidCastException when T is not an enum, so every enum helper fails before
        /// reading its input; the argument itself is not used.
        /// </summary>
        private static Type ValidateSafeObjectToEnumArgs<T>(T defaultValue)
        {
            var type = typeof (T);
            if (!type.IsEnum)
                throw new InvalidCastException(String.Format("The type {0} is not enum", type));
            return type;
        }


        public static byte ToBit(bool value)
        {
            return value ? (byte)1 : (byte)0;
        }

        /// <summary>
        /// The value must be a boxed bool, since the unboxing cast throws for anything else,
        /// including null.
        /// </summary>
        public static byte ToBit(object value)
        {
            return ToBit((bool)value);
        }

        /// <summary>
        /// Picks a converter by exact type match: int and bool use the string parsers, double and
        /// decimal use the object converters, and string maps null to empty. Any other type, such
        /// as long or Guid, gets the input string back unchanged, still typed as string.
        /// </summary>
        public static object StringToTypedValue(string value, Type objectType)
        {
            object result;

            if (objectType == typeof(string))
            {
                result = SafeObjectToString(value);
            }
            else if (objectType == typeof(int))
            {
                result = SafeStringToInt(value);
            }
            else if (objectType == typeof(double))
            {
                result = SafeObjectToDouble(value);
            }
            else if (objectType == typeof(decimal))
            {
                result = SafeObjectToDecimal(value);
            }
            else if (objectType == typeof(bool))
            {
                result = SafeStringToBool(value);
            }
            else if (objectType == typeof(DateTime))
            {
                result = SafeStringToDateTime(value);
            }
            else
            {
                result = value;
            }

            return result;
        }

        /// <summary>
        /// Joins the items' string forms with "_" between them, and null items become empty, so {1,
        /// null, "a"} gives "1__a". An empty array gives an empty string and a null array gives
        /// null.
        /// </summary>
        public static string SafeObjectsToString(object[] args)
        {
            if (args == null)
            {
                return null;
            }

            var stringBuilder = new StringBuilder();

            bool isFirst = true;
            foreach (var item in args)
            {
                if (isFirst)
                {
                    isFirst = false;
                }
                else
                {
                    stringBuilder.Append("_");
                }
                stringBuilder.Append(SafeObjectToString(item));
            }


            return stringBuilder.ToString();
        }

        /// <summary>
        /// Reads milliseconds as an offset from the Unix epoch, with DateTimeKind left Unspecified,
        /// so 86,400,000 gives one day after the epoch. Zero is taken as "no value" and returns
        /// defaultValue; negative values land before the epoch.
        /// </summary>
        public static DateTime SafeTimeMillisecondsToDateTime(long milliseconds, DateTime defaultValue)
        {
            if (milliseconds == 0)
            {
                return defaultValue;
            }
            else
            {
                var startTime = new DateTime(1970, 1, 1, 0, 0, 0);
                return startTime.AddMilliseconds(milliseconds);
            }
        }

        /// <summary>
        /// A zero timestamp falls back to the local current time.
        /// </summary>
        public static DateTime SafeTimeMillisecondsToDateTime(long milliseconds)
        {
            return SafeTimeMillisecondsToDateTime(milliseconds, DateTime.Now);
        }

        /// <summary>
        /// The decoder counts characters first, so the char buffer exactly fits the decoded text.
        /// Any failure, including bad Base64 or null input, is rethrown as a plain Exception whose
        /// message is "Error in base64Decode" followed directly by the inner message.
        /// </summary>
        public static string Base64Decode(string data)
        {
            try
            {
                var encoder = new System.Text.UTF8Encoding();
                var utf8Decode = encoder.GetDecoder();
                byte[] todecodeByte = Convert.FromBase64String(data);
                int charCount = utf8Decode.GetCharCount(todecodeByte, 0, todecodeByte.Length);
                var decodedChar = new char[charCount];
                utf8Decode.GetChars(todecodeByte, 0, todecodeByte.Length, decodedChar, 0);
                string result = new String(decodedChar);
                return result;
            }
            catch (Exception e)
            {
                throw new Exception("Error in base64Decode" + e.Message);
            }
        }

        /// <summary>
        /// Encodes the string's UTF-8 bytes as Base64, and rewraps failures the same way
        /// Base64Decode does.
        /// </summary>
        public static string Base64Encode(string data)
        {
            try
            {
                var bytes = new byte[data.Length];
                bytes = System.Text.Encoding.UTF8.GetBytes(data);

                string encoded = Convert.ToBase64String(bytes);
                return encoded;
            }
            catch (Exception e)
            {
                throw new Exception("Error in base64Encode" + e.Message);
            }
        }

        /// <summary>
        /// Reads two hex digits per byte in either letter case, so "0aFF" gives {0x0A, 0xFF}. The
        /// input must have an even number of characters.
        /// </summary>
        public static byte[] HexToByteArray(string hex)
        {
            int charCount = hex.Length;
            var result = new byte[charCount/2];
            for (int i = 0; i < charCount; i += 2)
                result[i / 2] = Convert.ToByte(hex.Substring(i, 2), 16);
            return result;
        }

        /// <summary>
        /// Writes each byte as two lowercase hex digits, so {0x0A, 0xFF} gives "0aff", the inverse
        /// of HexToByteArray.
        /// </summary>
        public static string ByteArrayToHex(byte[] value)
        {
            var stringBuilder = new StringBuilder(value.Length*2);
            foreach (byte b in value)
                stringBuilder.AppendFormat("{0:x2}", b);
            return stringBuilder.ToString();
        }

        public static byte[] SafeStringToByteArray(string str)
        {
            var encoding = new System.Text.UTF8Encoding();
            return encoding.GetBytes(str);
        }

        public static string SafeByteArrayToString(byte[] bytes)
        {
            var encoding = new System.Text.UTF8Encoding();
            string result = encoding.GetString(bytes);

            return result;
        }

        /// <summary>
        /// Checks only the boxed runtime type, so the string "5" and null both return false.
        /// </summary>
        public static bool IsNumber(object value)
        {
            if (value is SByte)
                return true;
            if (value is Byte)
                return true;
            if (value is Int16)
                return true;
            if (value is UInt16)
                return true;
            if (value is Int32)
                return true;
            if (value is UInt32)
                return true;
            if (value is Int64)
                return true;
            if (value is UInt64)
                return true;
            if (value is Single)
                return true;
            if (value is Double)
                return true;
            if (value is Decimal)
                return true;
            return false;
        }

        public static bool IsFloatingNumber(object value)
        {
            if (value is Single)
                return true;
            if (value is Double)
                return true;
            if (value is Decimal)
                return true;
            return false;
        }

        /// <summary>
        /// Whole-valued floats, doubles and decimals come back as a boxed long, so 3.0 becomes 3L
        /// while 3.5 stays a boxed double. Any other type is returned untouched.
        /// </summary>
        public static object NormalizeFloatingNumber(object value)
        {
            if (value is Single)
            {
                float fValue = (float) value;
                if (fValue - Math.Truncate(fValue) == 0)
                {
                    return (long) fValue;
                }
                return value;
            }
            else if (value is Double)
            {
                double fValue = (double)value;
                if (fValue - Math.Truncate(fValue) == 0)
                {
                    return (long)fValue;
                }
                return value;
            }
            else if (value is Decimal)
            {
                decimal fValue = (decimal)value;
                if (fValue == Math.Truncate(fValue))
                {
                    return (long)fValue;
                }
                return value;
            }
            return value;
        }

    }
}
