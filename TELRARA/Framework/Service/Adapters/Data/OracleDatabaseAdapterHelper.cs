using System;
using Oracle.DataAccess.Client;
using System.Data;
using System.Data.Common;

namespace TELRARA.Framework.Service.Adapters.Data
{
    /// <summary>
    /// Oracle database adapter helper.
    /// </summary>
    public static class OracleDatabaseAdapterHelper
    {
        /// <summary>
        /// Adds parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="type">Oracle parameter type.</param>
        /// <param name="length">Value length.</param>
        /// <param name="value">Parameter value.</param>
        /// <param name="direction">Parameter direction (default: <see cref="ParameterDirection.Input"/>).</param>
        public static OracleParameter AddDbParam(DbCommand cmd, string name, OracleDbType type, int length, object value, ParameterDirection direction)
        {
            OracleParameter param = null;
            // Size is set only for a positive length. Zero or a negative length leaves the
            // provider's default size, which is why fixed-size and large-object wrappers pass 0.
            if (length > 0)
            {
                param = new OracleParameter(name, type, length);
            }
            else
            {
                param = new OracleParameter(name, type);
            }

            // SQL NULL is DBNull.Value in ADO.NET, so a null argument becomes NULL here. Callers
            // may pass null or DBNull.Value with the same result.
            param.Value = DBNull.Value;
            if (value != null)
            {
                param.Value = value;
            }

            // For Output or ReturnValue directions, the returned parameter is how the caller reads
            // the value after the command runs.
            param.Direction = direction;

            // The parameter collection receives an OracleParameter, so cmd is expected to be an
            // Oracle command even though it is typed as DbCommand.
            cmd.Parameters.Add(param);
            return param;
        }

        /// <summary>
        /// Adds parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="type">Oracle parameter type.</param>
        /// <param name="length">Value length.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddDbParam(DbCommand cmd, string name, OracleDbType type, int length, object value)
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
        public static OracleParameter AddStringParam(DbCommand cmd, string name, int length, string value)
        {
            // An empty string is sent as NULL, just like null, so the two cannot be told apart in
            // the stored value.
            return AddDbParam(cmd, name, OracleDbType.NVarchar2, length, (string.IsNullOrEmpty(value) ? DBNull.Value : (object)value));
        }

        /// <summary>
        /// Adds text parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddLargeTextParam(DbCommand cmd, string name, string value)
        {
            // National-character large object. Large objects take no size, so length is 0.
            return AddDbParam(cmd, name, OracleDbType.NClob, 0, value);
        }

        /// <summary>
        /// Adds date parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddDateParam(DbCommand cmd, string name, DateTime? value)
        {
            // A missing date becomes NULL. Any present value, including DateTime.MinValue, is sent
            // unchanged.
            return AddDbParam(cmd, name, OracleDbType.Date, 0, value.HasValue ? (object)value : DBNull.Value);
        }

        /// <summary>
        /// Adds date parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddDateParam(DbCommand cmd, string name, DateTime value)
        {
            return AddDbParam(cmd, name, OracleDbType.Date, 0, value);
        }

        /// <summary>
        /// Adds number parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddNumberParam(DbCommand cmd, string name, long value)
        {
            // The long is bound as Oracle Decimal (NUMBER), which holds the full long range.
            return AddDbParam(cmd, name, OracleDbType.Decimal, 0, value);
        }

        /// <summary>
        /// Adds integer parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddIntParam(DbCommand cmd, string name, long value)
        {
            return AddDbParam(cmd, name, OracleDbType.Int32, 0, value);
        }

        /// <summary>
        /// Adds integer parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Oracle statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddIntParam(DbCommand cmd, string name, long? value)
        {
            return AddDbParam(cmd, name, OracleDbType.Int32, 0, value);
        }

        /// <summary>
        /// Adds boolean parameter to sql statement. Converts value to 0/1. Null will be stored as 0.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddBoolParam(DbCommand cmd, string name, bool? value)
        {
            // true maps to 1 and false to 0. A null value is passed on as null, which AddDbParam
            // turns into DBNull.Value.
            if (value != null)
                return AddDbParam(cmd, name, OracleDbType.Byte, 0, value.Value ? 1 : 0);
            return AddDbParam(cmd, name, OracleDbType.Byte, 0, null);
        }

        /// <summary>
        /// Adds integer parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddIntParam(DbCommand cmd, string name, double value)
        {
            return AddDbParam(cmd, name, OracleDbType.Int32, 0, value);
        }

        /// <summary>
        /// Adds text parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddLargeTextParam2(DbCommand cmd, string name, string value)
        {
            // Same as AddLargeTextParam, but bound as Clob instead of NClob.
            return AddDbParam(cmd, name, OracleDbType.Clob, 0, value);
        }

        /// <summary>
        /// Adds BLOB parameter to sql statement.
        /// </summary>
        /// <param name="cmd">Sql statement.</param>
        /// <param name="name">Parameter name.</param>
        /// <param name="value">Parameter value.</param>
        public static OracleParameter AddBlobParam(DbCommand cmd, string name, byte[] value)
        {
            // A null array becomes NULL through AddDbParam.
            return AddDbParam(cmd, name, OracleDbType.Blob, 0, value);
        }
    }
}
