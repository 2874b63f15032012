using System;
using System.Data.SqlClient;
using System.Data;
using System.Data.Common;

namespace TELRARA.Framework.Service.Adapters.Data
{
    /// <summary>
    /// Sql Server db adapter helper.
    /// </summary>
    public static class SqlServerDatabaseAdapterHelper
    {
        /// <summary>
        /// Adds parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="type">Sql Server parameter type.</param>
        /// <param name="length">Value length.</param>
        /// <param name="value">Parameter value.</param>
        /// <param name="direction">Parameter direction (default: <see cref="ParameterDirection.Input"/>).</param>
        public static SqlParameter AddDbParam(DbCommand cmd, string name, SqlDbType type, int length, object value, ParameterDirection direction)
        {
            SqlParameter param = null;
            // Size is set only for a positive length. Zero leaves the provider default, and
            // int.MaxValue is used by the wrappers that need an unbounded NVarChar or VarBinary.
            if (length > 0)
            {
                param = new SqlParameter(name, type, length);
            }
            else
            {
                param = new SqlParameter(name, type);
            }

            // SQL NULL is DBNull.Value in ADO.NET, so a null argument becomes NULL here. Callers
            // may pass null or DBNull.Value with the same result.
            param.Value = DBNull.Value;
            if (value != null)
            {
                param.Value = value;
            }

            // For Output or ReturnValue directions, the returned parameter is how the caller reads
            // the value after execution.
            param.Direction = direction;

            // The parameter collection receives a SqlParameter, so cmd is expected to be a SQL
            // Server command even though it is typed as DbCommand.
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Adds parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="type">Sql Server parameter type.</param>
        /// <param name="length">Value length.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddDbParam(DbCommand cmd, string name, SqlDbType type, int length, object value)
        {
            // Parameters added through this overload are always Input.
            return AddDbParam(cmd, name, type, length, value, ParameterDirection.Input);
        }

        /// <summary>
        /// Adds varchar parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="length">Value length.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddStringParam(DbCommand cmd, string name, int length, string value)
        {
            // An empty string is sent as NULL, just like null, so the two cannot be told apart in
            // the stored value.
            return AddDbParam(cmd, name, SqlDbType.NVarChar, length, (string.IsNullOrEmpty(value) ? DBNull.Value : (object)value));
        }

        /// <summary>
        /// Adds text parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddLargeTextParam(DbCommand cmd, string name, string value)
        {
            // Bound as NText. AddLargeText2Param binds NVarChar with length int.MaxValue instead.
            return AddDbParam(cmd, name, SqlDbType.NText, 0, value);
        }

        /// <summary>
        /// Adds text parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddLargeText2Param(DbCommand cmd, string name, string value)
        {
            // Because int.MaxValue is positive, Size is set to int.MaxValue, unlike AddStringParam
            // where the caller supplies the length.
            return AddDbParam(cmd, name, SqlDbType.NVarChar, int.MaxValue, value);
        }

        /// <summary>
        /// Adds nottable of datetime parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddDateTimeParam(DbCommand cmd, string name, DateTime? value)
        {
            // Both null and DateTime.MinValue become NULL, because the SQL Server datetime type
            // cannot hold MinValue. The non-nullable overload below does no such mapping.
            return AddDbParam(cmd, name, SqlDbType.DateTime, 0, ((value.HasValue && (value.Value > DateTime.MinValue))) ?  value : (object)DBNull.Value);
        }

        /// <summary>
        /// Adds datetime parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddDateTimeParam(DbCommand cmd, string name, DateTime value)
        {
            // The value is passed as is. DateTime.MinValue is not mapped to NULL here.
            return AddDbParam(cmd, name, SqlDbType.DateTime, 0, value);
        }

        /// <summary>
        /// Adds nottable of date parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddDateParam(DbCommand cmd, string name, DateTime? value)
        {
            // Only a missing value becomes NULL. DateTime.MinValue is sent as is, since the date
            // type starts at year 1.
            return AddDbParam(cmd, name, SqlDbType.Date, 0, value.HasValue ? (object)value : DBNull.Value);
        }

        /// <summary>
        /// Adds date parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddDateParam(DbCommand cmd, string name, DateTime value)
        {
            return AddDbParam(cmd, name, SqlDbType.Date, 0, value);
        }

        /// <summary>
        /// Adds number parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddNumberParam(DbCommand cmd, string name, long value)
        {
            // The long is bound as Decimal, which holds the full long range.
            return AddDbParam(cmd, name, SqlDbType.Decimal, 0, value);
        }

        /// <summary>
        /// Adds integer parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddIntParam(DbCommand cmd, string name, long value)
        {
            return AddDbParam(cmd, name, SqlDbType.Int, 0, value);
        }

        /// <summary>
        /// Adds integer parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddIntParam(DbCommand cmd, string name, long? value)
        {
            return AddDbParam(cmd, name, SqlDbType.Int, 0, value);
        }

        /// <summary>
        /// Adds boolean parameter to sql statement. Converts value to 0/1. Null will be stored as 0.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddBoolParam(DbCommand cmd, string name, bool? value)
        {
            // true maps to 1 and false to 0. A null value is passed on as null, which AddDbParam
            // turns into DBNull.Value.
            if (value != null)
                return AddDbParam(cmd, name, SqlDbType.TinyInt, 0, value.Value ? 1 : 0);
            return AddDbParam(cmd, name, SqlDbType.TinyInt, 0, null);
        }

        /// <summary>
        /// Adds integer parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddIntParam(DbCommand cmd, string name, double value)
        {
            return AddDbParam(cmd, name, SqlDbType.Int, 0, value);
        }

        /// <summary>
        /// Adds BLOB parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddBlobParam(DbCommand cmd, string name, byte[] value)
        {
            // Bound as Image. AddBlob2Param binds VarBinary with length int.MaxValue instead. A
            // null array becomes NULL.
            return AddDbParam(cmd, name, SqlDbType.Image, 0, value);
        }

        /// <summary>
        /// Adds BLOB parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static SqlParameter AddBlob2Param(DbCommand cmd, string name, byte[] value)
        {
            // Because int.MaxValue is positive, Size is set to int.MaxValue for the VarBinary
            // parameter.
            return AddDbParam(cmd, name, SqlDbType.VarBinary, int.MaxValue, value);
        }
    }
}
