// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// the provider factory the adapters create their objects through, and the data adapter.
using System.Data.Common;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleClientFactory : DbProviderFactory
    {
        public override DbCommand CreateCommand() { return new OracleCommand(); }
        public override DbConnection CreateConnection() { return new OracleConnection(); }
        public override DbConnectionStringBuilder CreateConnectionStringBuilder() { return new DbConnectionStringBuilder(); }
        public override DbDataAdapter CreateDataAdapter() { return new OracleDataAdapter(); }
        public override DbParameter CreateParameter() { return new OracleParameter(); }
    }

    public sealed class OracleDataAdapter : DbDataAdapter
    {
    }
}
