// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// OracleParameter and its collection. Input values go to Npgsql as the PostgreSQL type of their OracleDbType;
// output values come back as the ODP.NET types the adapters cast to (OracleDecimal, OracleString, OracleClob, OracleRefCursor).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;
using Oracle.DataAccess.Types;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// This stub has only four of ODP.NET's many constructors; for example, there is none that
    /// takes a value.
    /// </summary>
    public sealed class OracleParameter : DbParameter
    {
        private OracleDbType oracleDbType = OracleDbType.Varchar2;
        private bool typeSet;

        public OracleParameter()
        {
        }

        public OracleParameter(string parameterName, OracleDbType type)
        {
            ParameterName = parameterName;
            OracleDbType = type;
        }

        public OracleParameter(string parameterName, OracleDbType type, int size)
            : this(parameterName, type)
        {
            Size = size;
        }

        public OracleParameter(string parameterName, OracleDbType type, ParameterDirection direction)
            : this(parameterName, type)
        {
            Direction = direction;
        }

        public OracleDbType OracleDbType
        {
            // Setting Value leaves this at Varchar2, while ODP.NET infers the type from the value.
            // A parameter whose type was never set goes to Npgsql untyped.
            get { return oracleDbType; }
            set { oracleDbType = value; typeSet = true; }
        }

        public override DbType DbType
        {
            get { return OracleDbTypes.ToDbType(oracleDbType); }
            set { OracleDbType = OracleDbTypes.FromDbType(value); }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        /// <summary>
        /// Size is stored but never passed on, whereas ODP.NET uses it to size the buffer of
        /// variable-length output values.
        /// </summary>
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
        public override object Value { get; set; }

        public override void ResetDbType()
        {
            oracleDbType = OracleDbType.Varchar2;
            typeSet = false;
        }

        /// <summary>
        /// Name as PostgreSQL sees it: unquoted, so lower case.
        /// </summary>
        internal string PgName
        {
            get { return (ParameterName ?? "").TrimStart(':').ToLowerInvariant(); }
        }

        internal bool IsInput
        {
            get { return Direction == ParameterDirection.Input || Direction == ParameterDirection.InputOutput; }
        }

        internal NpgsqlParameter ToNpgsql()
        {
            object value = Value;
            if (value is OracleDecimal) value = ((OracleDecimal)value).IsNullValue ? null : (object)((OracleDecimal)value).Value;
            else if (value is OracleString) value = ((OracleString)value).IsNullValue ? null : ((OracleString)value).Value;
            else if (value is OracleClob) value = ((OracleClob)value).Value;
            // Oracle stores an empty string as NULL.
            if (value == null || (value is string && ((string)value).Length == 0)) value = DBNull.Value;

            var parameter = new NpgsqlParameter { ParameterName = PgName };
            if (typeSet)
            {
                parameter.NpgsqlDbType = OracleDbTypes.ToNpgsql(oracleDbType);
                if (!(value is DBNull)) value = Coerce(value);
            }
            parameter.Value = value;
            return parameter;
        }

        private object Coerce(object value)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            switch (oracleDbType)
            {
                case OracleDbType.Int32: return Convert.ToInt32(value, c);
                case OracleDbType.Decimal: return Convert.ToDecimal(value, c);
                case OracleDbType.Byte: return Convert.ToInt16(value, c);
                case OracleDbType.Date: return value is DateTime ? value : Convert.ToDateTime(value, c);
                case OracleDbType.Blob: return value;
                case OracleDbType.RefCursor: return value;
                default: return value is string ? value : Convert.ToString(value, c);
            }
        }

        /// <summary>
        /// Sets the value of an output parameter from the PostgreSQL value, as the ODP.NET type of its OracleDbType.
        /// </summary>
        internal void SetOutput(object value)
        {
            if (value == null) value = DBNull.Value;
            OracleDbType type = oracleDbType;
            if (!typeSet)
            {
                if (value is string) type = OracleDbType.Varchar2;
                else if (value is int || value is long || value is short || value is decimal || value is double || value is float) type = OracleDbType.Decimal;
                else { Value = value; return; }
            }

            switch (type)
            {
                case OracleDbType.Int32:
                case OracleDbType.Decimal:
                case OracleDbType.Byte:
                    Value = value is DBNull ? OracleDecimal.Null : new OracleDecimal(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                    break;
                case OracleDbType.NVarchar2:
                case OracleDbType.Varchar2:
                    Value = value is DBNull ? OracleString.Null : new OracleString(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case OracleDbType.NClob:
                case OracleDbType.Clob:
                    // This OracleClob just holds the text read back, unlike ODP.NET's, which is
                    // tied to the connection it was read on.
                    Value = new OracleClob(value is DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                default:
                    Value = value;
                    break;
            }
        }
    }

    public sealed class OracleParameterCollection : DbParameterCollection
    {
        private readonly List<OracleParameter> items = new List<OracleParameter>();

        public override int Count { get { return items.Count; } }
        public override object SyncRoot { get { return ((ICollection)items).SyncRoot; } }

        public override int Add(object value)
        {
            items.Add((OracleParameter)value);
            return items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object value in values) Add(value);
        }

        public override void Clear() { items.Clear(); }
        public override bool Contains(object value) { return items.Contains(value as OracleParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return items.GetEnumerator(); }
        public override int IndexOf(object value) { return items.IndexOf(value as OracleParameter); }

        public override int IndexOf(string parameterName)
        {
            return items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value) { items.Insert(index, (OracleParameter)value); }
        public override void Remove(object value) { items.Remove(value as OracleParameter); }
        public override void RemoveAt(int index) { items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return items[index]; }

        protected override DbParameter GetParameter(string parameterName)
        {
            int index = IndexOf(parameterName);
            return index < 0 ? null : items[index];
        }

        protected override void SetParameter(int index, DbParameter value) { items[index] = (OracleParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { items[IndexOf(parameterName)] = (OracleParameter)value; }
    }
}
