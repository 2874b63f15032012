// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// OracleException, carrying an Oracle error number mapped from the PostgreSQL SQLSTATE and PostgreSQL's message.
using System;
using System.Data.Common;
using System.Net.Sockets;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleException : DbException
    {
        private readonly int number;

        internal OracleException(int number, string message, Exception inner)
            : base(string.Format("ORA-{0:D5}: {1}", number, message), inner)
        {
            this.number = number;
        }

        public int Number { get { return number; } }

        internal static OracleException From(NpgsqlException exception)
        {
            var postgres = exception as PostgresException;
            if (postgres == null)
            {
                // No answer from the server: no listener, or the connection was lost.
                return new OracleException(exception.InnerException is SocketException ? 12541 : 3113, exception.Message, exception);
            }
            return new OracleException(ToNumber(postgres.SqlState), postgres.MessageText, exception);
        }

        private static int ToNumber(string sqlState)
        {
            switch (sqlState)
            {
                case "42601": return 900;   // syntax error: invalid SQL statement
                case "42P01": return 942;   // table or view does not exist
                case "42703":
                case "42883": return 904;   // invalid identifier
                case "42804":
                case "42P18": return 932;   // inconsistent datatypes
                case "42P07": return 955;   // name is already used by an existing object
                case "42501": return 1031;  // insufficient privileges
                case "23505": return 1;     // unique constraint violated
                case "23502": return 1400;  // cannot insert NULL
                case "23503": return 2291;  // integrity constraint violated
                case "23514": return 2290;  // check constraint violated
                case "22001": return 12899; // value too large for column
                case "22003": return 1438;  // value larger than specified precision
                case "22012": return 1476;  // divisor is equal to zero
                case "22P02": return 1722;  // invalid number
                case "22007":
                case "22008": return 1861;  // literal does not match format string
                case "40P01": return 60;    // deadlock detected
                case "57014": return 1013;  // user requested cancel
                case "28000":
                case "28P01": return 1017;  // invalid username/password
                case "P0001": return 20000; // raised by the function
            }
            return sqlState != null && sqlState.StartsWith("08") ? 3113 : 600;
        }
    }
}
