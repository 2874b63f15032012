using System;
using System.Data;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Exceptions
{
    /// <summary>
    /// Exception that is thrown when value type is invalid for specific db parameter type.
    /// </summary>
    public class InvalidTypeConversionException : Exception
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="type">Value type.</param>
        /// <param name="dbType">Db parameter type.</param>
        public InvalidTypeConversionException(Type type, DbType dbType)
            : base(FormatMessage(type, dbType))
        {
        }

        /// <summary>
        /// Formats exception message.
        /// </summary>
        /// <param name="type">Value type.</param>
        /// <param name="dbType">Db parameter type.</param>
        /// <returns>Exception message.</returns>
        private static string FormatMessage(Type type, DbType dbType)
        {
            // type must not be null because type.Name is read below.
            ValidationHelper.ValidateNotNullObject(type, "type");
            ValidationHelper.ValidateNotNullObject(dbType, "dbType");

            // Only the short type name is shown, without its namespace, followed by the DbType
            // enum name, e.g. "Int64" and "Int32".
            return string.Format("Value of type '{0}' can not be casted to db type '{1}'", type.Name, dbType);
        }
    }
}
