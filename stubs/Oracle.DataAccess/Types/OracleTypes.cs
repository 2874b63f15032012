// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// the Oracle.DataAccess.Types values that output parameters hold after a command ran on PostgreSQL.
using System;
using System.Data;
using System.Globalization;
using Oracle.DataAccess.Client;

namespace Oracle.DataAccess.Types
{
    public struct OracleDecimal
    {
        internal static readonly OracleDecimal Null = new OracleDecimal();

        /// <summary>
        /// Backed by System.Decimal, so it holds fewer digits than ODP.NET's OracleDecimal, which
        /// keeps up to 38.
        /// </summary>
        private readonly decimal value;
        private readonly bool hasValue;

        internal OracleDecimal(decimal value)
        {
            this.value = value;
            hasValue = true;
        }

        internal bool IsNullValue { get { return !hasValue; } }

        public decimal Value
        {
            get
            {
                // Reading a null value throws InvalidOperationException here and in
                // OracleString.Value, where ODP.NET throws OracleNullValueException.
                if (!hasValue) throw new InvalidOperationException("OracleDecimal is null.");
                return value;
            }
        }

        public int ToInt32()
        {
            return (int)Value;
        }

        public static implicit operator OracleDecimal(int value)
        {
            return new OracleDecimal(value);
        }

        public static bool operator ==(OracleDecimal left, OracleDecimal right)
        {
            return left.hasValue && right.hasValue && left.value == right.value;
        }

        public static bool operator !=(OracleDecimal left, OracleDecimal right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            return obj is OracleDecimal && ((OracleDecimal)obj).hasValue == hasValue && ((OracleDecimal)obj).value == value;
        }

        public override int GetHashCode()
        {
            return hasValue ? value.GetHashCode() : 0;
        }

        public override string ToString()
        {
            return hasValue ? value.ToString(CultureInfo.InvariantCulture) : "null";
        }
    }

    public struct OracleString
    {
        internal static readonly OracleString Null = new OracleString();

        private readonly string value;

        internal OracleString(string value)
        {
            this.value = value;
        }

        internal bool IsNullValue { get { return value == null; } }

        public string Value
        {
            get
            {
                if (value == null) throw new InvalidOperationException("OracleString is null.");
                return value;
            }
        }

        public override string ToString()
        {
            return value ?? "null";
        }
    }

    public sealed class OracleClob
    {
        /// <summary>
        /// Holds the text itself, whereas ODP.NET's OracleClob is a Stream over the LOB and tied to
        /// its connection.
        /// </summary>
        private readonly string value;

        internal OracleClob(string value)
        {
            this.value = value;
        }

        public string Value { get { return value; } }
    }

    public sealed class OracleRefCursor
    {
        private readonly DataTable rows;

        /// <param name="rows">Rows fetched from the cursor before the call's transaction ended; null for a cursor never opened.</param>
        internal OracleRefCursor(DataTable rows)
        {
            this.rows = rows;
        }

        public OracleDataReader GetDataReader()
        {
            if (rows == null) throw new OracleException("invalid cursor", null);
            return new OracleDataReader(new[] { rows });
        }
    }
}
