// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// the OracleDbType members the project's adapters use, and their PostgreSQL argument types.
using System.Data;
using NpgsqlTypes;

namespace Oracle.DataAccess.Client
{
    /// <summary>
    /// ODP.NET's enum has many more members, such as Int16, Int64, Double, Char and TimeStamp; only
    /// these ten exist here.
    /// </summary>
    public enum OracleDbType
    {
        Blob,
        Byte,
        Clob,
        Date,
        Decimal,
        Int32,
        NClob,
        NVarchar2,
        RefCursor,
        Varchar2
    }

    internal static class OracleDbTypes
    {
        internal static NpgsqlDbType ToNpgsql(OracleDbType type)
        {
            switch (type)
            {
                case OracleDbType.Int32: return NpgsqlDbType.Integer;
                case OracleDbType.Decimal: return NpgsqlDbType.Numeric;
                case OracleDbType.Byte: return NpgsqlDbType.Smallint;
                case OracleDbType.Date: return NpgsqlDbType.Timestamp;
                case OracleDbType.Blob: return NpgsqlDbType.Bytea;
                case OracleDbType.RefCursor: return NpgsqlDbType.Refcursor;
                default: return NpgsqlDbType.Text;
            }
        }

        internal static DbType ToDbType(OracleDbType type)
        {
            switch (type)
            {
                case OracleDbType.Int32: return DbType.Int32;
                case OracleDbType.Decimal: return DbType.Decimal;
                case OracleDbType.Byte: return DbType.Byte;
                case OracleDbType.Date: return DbType.Date;
                case OracleDbType.Blob: return DbType.Binary;
                case OracleDbType.RefCursor: return DbType.Object;
                case OracleDbType.Varchar2: return DbType.AnsiString;
                default: return DbType.String;
            }
        }

        internal static OracleDbType FromDbType(DbType type)
        {
            switch (type)
            {
                // Because the enum lacks Int16, Int64, Double and Single, those DbTypes fall onto
                // Int32 or Decimal here, whereas ODP.NET has members of its own for them.
                case DbType.Int16:
                case DbType.Int32: return OracleDbType.Int32;
                case DbType.Int64:
                case DbType.Decimal:
                case DbType.Double:
                case DbType.Single:
                case DbType.Currency:
                case DbType.VarNumeric: return OracleDbType.Decimal;
                case DbType.Byte:
                case DbType.Boolean: return OracleDbType.Byte;
                case DbType.Date:
                case DbType.DateTime:
                case DbType.DateTime2:
                case DbType.Time: return OracleDbType.Date;
                case DbType.Binary: return OracleDbType.Blob;
                case DbType.AnsiString:
                case DbType.AnsiStringFixedLength: return OracleDbType.Varchar2;
                default: return OracleDbType.NVarchar2;
            }
        }
    }
}
