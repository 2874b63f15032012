// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// OracleException, carrying PostgreSQL's message and the Npgsql exception it stands for.
using System;
using System.Data.Common;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleException : DbException
    {
        internal OracleException(string message, Exception inner)
            : base(message, inner)
        {
        }

        internal static OracleException From(NpgsqlException exception)
        {
            var postgres = exception as PostgresException;
            return new OracleException(postgres == null ? exception.Message : postgres.MessageText, exception);
        }
    }
}
